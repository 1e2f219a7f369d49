/*
 * Delegate type for a hook that can alter each outgoing request message before it is signed.
 */
using System.Net.Http;

namespace Autodesk.RevitServer.Management.Client
{
    public delegate void BeforeSendRequestMethod(HttpRequestMessage httpRequest);
}
