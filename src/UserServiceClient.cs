/*
 * Fetches a user's information with a GET to request.UnsignedUri through the default, non-refresh
 * client, and deserializes the JSON body into User. Failure statuses and unreadable bodies surface
 * as the base class's exceptions.
 */
using System.Threading;
using System.Threading.Tasks;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    internal class UserServiceClient : ServiceClientBase, IUserClient
    {
        public async Task<User> GetUserInformationAsync(IUserRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.IsNull(request, "request");
            return await CreateHttpGetTask<User>(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
