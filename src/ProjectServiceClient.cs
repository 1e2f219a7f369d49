/*
 * Project operations: each method checks only the request fields its call needs, then hands the
 * request to a base class helper that issues a GET, POST or PUT. GetAll takes a
 * GetAllProjectsRequest whose version set shapes the URI. Get and Update need a non-empty Id. Add
 * and Update send the request's own Project object as the body. Unlike the model client, no IDs
 * are tracked between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    internal class ProjectServiceClient : ServiceClientBase, IProjectClient
    {
        public async Task<IEnumerable<Project>> GetAll( GetAllProjectsRequest request,
            CancellationToken cancellationToken = default( CancellationToken ) )
        {
            Guard.IsNull( request, "request" );

            return await CreateHttpGetTask<IEnumerable<Project>>( request, cancellationToken ).ConfigureAwait( false );
        }

        /// <summary>
        /// Needs a named project with a defined version, but Id is not checked. The Project itself
        /// becomes the POST body.
        /// </summary>
        public async Task<Project> Add( IRequest request, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            Guard.IsNull( request, "request" );
            Guard.IsNull( request.Project, "request.Project" );
            // Only null is rejected, so an empty or whitespace name passes this check.
            Guard.IsNull( request.Project.Name, "request.Project.Name" );
            // A Version of Undefined, the placeholder ProjectRequest starts with, throws
            // ArgumentException.
            Guard.IsVersionUndefined( request.Project.Version, "request.Project.Version" );

            return await CreateHttpPostTask( request, request.Project, cancellationToken ).ConfigureAwait( false );
        }

        public async Task<Project> Get( IRequest request, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            Guard.IsNull( request, "request" );
            Guard.IsNull( request.Project, "request.Project" );
            Guard.IsEmptyGuid( request.Project.Id, "request.Project.Id" );

            return await CreateHttpGetTask<Project>( request, cancellationToken ).ConfigureAwait( false );
        }

        public async Task<Project> Update( IRequest request, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            Guard.IsNull( request, "request" );
            Guard.IsNull( request.Project, "request.Project" );
            Guard.IsEmptyGuid( request.Project.Id, "request.Project.Id" );
            Guard.IsVersionUndefined( request.Project.Version, "request.Project.Version" );

            // The whole Project goes out as the body, so every field it holds is sent, not only
            // the changed ones.
            return await CreateHttpPutTask( request, request.Project, cancellationToken ).ConfigureAwait( false );
        }
    }
}
