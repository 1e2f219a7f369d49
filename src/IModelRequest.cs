/*
 * Extends IRequest with the Model that model operations act on.
 */
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    public interface IModelRequest : IRequest
    {
        Model Model { get; set; }
    }
}
