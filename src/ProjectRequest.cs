/*
 * Carries the project that a project call targets; the URI is built from Project.Id each time
 * UnsignedUri is read, so a later change to Id changes the URI.
 */
using System;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    public class ProjectRequest : IRequest
    {
        public ProjectRequest()
        {
            // Version starts as Undefined, so it must be set before Add or Update, which both
            // reject it.
            Project = new Project()
            {
                Id   = Guid.Empty,
                Name = string.Empty,
                Version = ProjectVersion.Undefined
            };
        }

        public Project Project { get; set; }

        public Uri UnsignedUri 
        { 
            get 
            { 
                return UriStringBuilderHelper.GetUrlForProject(Project.Id.ToString());
            }
        }

        public int Action { get; set; }
    }
}
