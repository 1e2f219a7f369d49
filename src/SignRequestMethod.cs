/*
 * Delegate type that returns an Authorization header for a request. A null result leaves the
 * header unchanged.
 */
using System.Net.Http.Headers;

namespace Autodesk.RevitServer.Management.Client
{
    public delegate AuthenticationHeaderValue SignRequestMethod(IRequest request);
}
