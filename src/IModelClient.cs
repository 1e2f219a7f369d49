using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    /// <summary>
    /// Model operations scoped to a project. The request's Project and Model values identify the
    /// target.
    /// </summary>
    public interface IModelClient
    {
        /// <summary>
        /// Get all models
        /// </summary>                
        /// <returns>Collection of models</returns>
        Task<IEnumerable<Model>> GetAll(IModelRequest request, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the model given Id
        /// </summary>
        /// <returns>The model.</returns>
        Task<Model> Get(IModelRequest request, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Soft Delete the given model
        /// </summary>
        Task<HttpResponseMessage> Delete(IModelRequest request, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Rename a model
        /// </summary>
        Task<Model> Rename(IModelRequest request, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Return the model to its previous location and remove the Deleted tag
        /// </summary>
        Task<Model> Recover(IModelRequest request, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Relinquish the users of the model.
        /// </summary>
        Task<Model> RelinquishUsers(IModelRequest request, CancellationToken cancellationToken = default(CancellationToken));
    }
}
