/*
 * Describes a request for the project list, where the versions held in ProjectVersions become part
 * of the URI each time UnsignedUri is read.
 */
using System;
using System.Collections.Generic;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    public class GetAllProjectsRequest : IRequest
    {
        public GetAllProjectsRequest()
        {
            // Starts as an empty set, and a set keeps each version only once.
            ProjectVersions = new HashSet<ProjectVersion>();
        }

        public ISet<ProjectVersion> ProjectVersions { get; set;}

        public Project Project { get; set; }

        public Uri UnsignedUri 
        { 
            get 
            { 
                return UriStringBuilderHelper.GetUrlForProjects(ProjectVersions); 
            } 
        }

        public int Action { get; set; }

    }
}
