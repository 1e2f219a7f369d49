/*
 * Declares the async project operations: add, list, fetch one and update. Each takes a request and
 * an optional cancellation token that defaults to none, and each result is Project data.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    public interface IProjectClient
    {
        #region Methods

        Task<Project> Add(IRequest request, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Listing alone takes the concrete GetAllProjectsRequest rather than the IRequest
        /// interface.
        /// </summary>
        Task<IEnumerable<Project>> GetAll(GetAllProjectsRequest request, CancellationToken cancellationToken = default(CancellationToken));

        Task<Project> Get(IRequest request, CancellationToken cancellationToken = default(CancellationToken));

        Task<Project> Update(IRequest request, CancellationToken cancellationToken = default(CancellationToken));

        #endregion
    }
}
