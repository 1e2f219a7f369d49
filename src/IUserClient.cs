/*
 * Declares one async operation that fetches a user's information from an IUserRequest, with an
 * optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    public interface IUserClient
    {
        /// <summary>
        /// Retrieves a given user's information
        /// </summary>
        Task<User> GetUserInformationAsync(IUserRequest request, CancellationToken cancellationToken = default(CancellationToken));
    }
}
