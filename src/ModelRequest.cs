/*
 * Carries the project and model that a model call targets and turns them into its URI; placeholder
 * values keep Project and Model non-null after construction.
 */
using System;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    public class ModelRequest : IModelRequest, IRequest
    {
        public ModelRequest()
        {
            Project = new Project { Id = Guid.Empty, Name = string.Empty, Version = ProjectVersion.Undefined };
            Model = new Model {
                Id = Guid.Empty,
                Name = string.Empty,
                LineageURN = string.Empty,
                LogicalPath = string.Empty,
                LastUserEdited = string.Empty,
                LastTimeModified = DateTime.Now,
             };
        }

        public Project Project { get; set; }

        public Model Model { get; set; }

        public bool IncludeDeletedModels { get; set; }

        public Uri UnsignedUri 
        { 
            get 
            {
                // A set Model.Id selects the single-model URI; an empty Id selects the project's
                // model list, with IncludeDeletedModels passed along.
                if(Model.Id != Guid.Empty)
                    return UriStringBuilderHelper.GetUriForModel(Project.Id.ToString(), Model.Id);
                else
                    return UriStringBuilderHelper.GetUriForModels(Project.Id.ToString(),IncludeDeletedModels);
            } 
        }

        public int Action { get; set; }
    }
}
