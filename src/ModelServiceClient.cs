/*
 * Model operations that check the request's IDs and hand the HTTP work to the base class helpers.
 * Each instance keeps two sets: the project IDs and the model IDs touched by Delete, Rename,
 * Recover or RelinquishUsers. The next GetAll for such a project, or Get for such a model, passes
 * true as the third argument of CreateHttpGetTask and drops the ID, so only the first read after a
 * change gets true. The sets belong to one instance and aren't shared between clients.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.RevitServer.Management.Client;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    internal class ModelServiceClient : ServiceClientBase, IModelClient
    {
        /// <summary>
        /// Filled by the write methods below and emptied one ID at a time by GetAll, keyed by
        /// project ID.
        /// </summary>
        private readonly HashSet<Guid> _dirtyProjects = new HashSet<Guid>();
        /// <summary>
        /// Filled by the write methods below and emptied one ID at a time by Get, keyed by model
        /// ID.
        /// </summary>
        private readonly HashSet<Guid> _dirtyModels = new HashSet<Guid>();

        public async Task<IEnumerable<Model>> GetAll( IModelRequest request, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            Guard.IsNull( request, "request" );
            Guard.IsNull( request.Project, "request.Project" );
            Guard.IsEmptyGuid( request.Project.Id, "request.Project.Id" );

            // Remove returns true only if the ID was in the set. Trace: Rename on project P adds
            // P, the next GetAll(P) gets true and removes P, and a second GetAll(P) gets false.
            return await CreateHttpGetTask<IEnumerable<Model>>( request, cancellationToken,
                _dirtyProjects.Remove( request.Project.Id ) ).ConfigureAwait( false );
        }

        public async Task<Model> Get( IModelRequest request, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            Guard.IsNull( request, "request" );
            Guard.IsNull( request.Project, "request.Project" );
            Guard.IsEmptyGuid( request.Project.Id, "request.Project.Id" );
            Guard.IsNull( request.Model, "request.Model" );
            Guard.IsEmptyGuid( request.Model.Id, "request.Model.Id" );

            // The same scheme for a single model: the first Get after a write to this model ID
            // passes true.
            return await CreateHttpGetTask<Model>( request, cancellationToken,
                _dirtyModels.Remove( request.Model.Id ) ).ConfigureAwait( false );
        }

        public async Task<HttpResponseMessage> Delete( IModelRequest request, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            Guard.IsNull( request, "request" );
            Guard.IsNull( request.Project, "request.Project" );
            Guard.IsEmptyGuid( request.Project.Id, "request.Project.Id" );
            Guard.IsNull( request.Model, "request.Model" );
            Guard.IsEmptyGuid( request.Model.Id, "request.Model.Id" );

            // The IDs are marked before the DELETE is sent, so they stay marked even if the call
            // fails or is cancelled.
            _dirtyProjects.Add( request.Project.Id );
            _dirtyModels.Add( request.Model.Id );

            return await CreateHttpDeleteTask( request, cancellationToken ).ConfigureAwait( false );
        }

        public async Task<Model> Rename( IModelRequest request, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            Guard.IsNull( request, "request" );
            Guard.IsNull( request.Project, "request.Project" );
            Guard.IsEmptyGuid( request.Project.Id, "request.Project.Id" );
            Guard.IsNull( request.Model, "request.Model" );
            Guard.IsEmptyGuid( request.Model.Id, "request.Model.Id" );
            Guard.IsNullOrWhiteSpace( request.Model.Name, "request.Model.Name" );

            // The PUT body carries only the new name, and every other field keeps its default.
            var content = new Model() { Name = request.Model.Name };

            _dirtyProjects.Add( request.Project.Id );
            _dirtyModels.Add( request.Model.Id );

            return await CreateHttpPutTask( request, content, cancellationToken ).ConfigureAwait( false );
        }

        public async Task<Model> Recover( IModelRequest request, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            Guard.IsNull( request, "request" );
            Guard.IsNull( request.Project, "request.Project" );
            Guard.IsEmptyGuid( request.Project.Id, "request.Project.Id" );
            Guard.IsNull( request.Model, "request.Model" );
            Guard.IsEmptyGuid( request.Model.Id, "request.Model.Id" );

            // Name isn't checked here, so it may be null; the body also stamps DeletedTime with
            // the current UTC time.
            var content = new Model { Name = request.Model.Name, DeletedTime = DateTime.UtcNow };

            _dirtyProjects.Add( request.Project.Id );
            _dirtyModels.Add( request.Model.Id );

            return await CreateHttpPutTask( request, content, cancellationToken ).ConfigureAwait( false );
        }

        public async Task<Model> RelinquishUsers( IModelRequest request, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            Guard.IsNull( request, "request" );
            Guard.IsNull( request.Project, "request.Project" );
            Guard.IsEmptyGuid( request.Project.Id, "request.Project.Id" );
            Guard.IsNull( request.Model, "request.Model" );
            Guard.IsEmptyGuid( request.Model.Id, "request.Model.Id" );
            Guard.IsNull( request.Model.Users, "request.Model.Users" );

            // The body carries only the Users collection, which was checked above to be non-null.
            var content = new Model { Users = request.Model.Users };

            _dirtyProjects.Add( request.Project.Id );
            _dirtyModels.Add( request.Model.Id );

            return await CreateHttpPutTask( request, content, cancellationToken ).ConfigureAwait( false );
        }
    }
}
