/*
 * Constant path segments and query keys that UriStringBuilderHelper joins into service URIs. For
 * example, ProjectsPath, an id and ModelsPath give projects/{id}/models.
 */
namespace Autodesk.RevitServer.Management.Client
{
    internal static class UriNames
    {
        #region Public Fields

        public const string ProjectsPath = "projects";
        public const string ModelsPath = "models";
        public const string UsersPath = "users";
        public const string ResourcesPath = "resources";
        public const string ContentPath = "content";
        public const string ModelQuery = "modelId";
        public const string DeletedModelsQuery = "deletedModels";
        #endregion
    }
}
