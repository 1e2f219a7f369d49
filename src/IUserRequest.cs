/*
 * Extends IRequest with the User whose data the request is about.
 */
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    public interface IUserRequest : IRequest
    {
        User User { get; set; }
    }
}
