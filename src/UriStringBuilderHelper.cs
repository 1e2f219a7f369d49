/*
 * Builds the absolute URIs that request classes expose as UnsignedUri. CreateStringBuilder starts
 * each URI from application settings (scheme, host, root path segment and port) and falls back to
 * built-in defaults when a setting is missing or blank. The Get methods then append resource
 * segments and optional query values to that base. Every call creates a new builder, so no URI
 * state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Autodesk.Bcg.Http;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    internal static class UriStringBuilderHelper
    {
        #region Private Fields

        /// <summary>
        /// These four are keys looked up in ConfigurationManager.AppSettings, not the values
        /// themselves.
        /// </summary>
        private static readonly string ManagementServiceScheme = "ManagementServiceScheme";
        private static readonly string ManagementServiceHost = "ManagementServiceHost";
        private static readonly string ManagementServiceRoot = "ManagementServiceRoot";
        private static readonly string ManagementServicePort = "ManagementServicePort";
        private static readonly string DefaultScheme = "https";
        private static readonly string DefaultHost = "mgmt.service.example";
        private static readonly string DefaultRoot = "api";
        /// <summary>
        /// Port used when ManagementServicePort is missing or blank.
        /// </summary>
        private static readonly int DefaultPort = -1;

        #endregion

        #region Public Methods

        public static UriStringBuilder CreateStringBuilder()
        {
            var usb = new UriStringBuilder();

            var temp = ConfigurationManager.AppSettings[ManagementServiceScheme];
            // A blank or whitespace-only setting counts as missing, so it falls back to the
            // default just like an absent key.
            if (string.IsNullOrWhiteSpace(temp)) temp = DefaultScheme;
            usb.Scheme = temp;

            temp = ConfigurationManager.AppSettings[ManagementServiceHost];
            if (string.IsNullOrWhiteSpace(temp)) temp = DefaultHost;
            usb.Host = temp;

            temp = ConfigurationManager.AppSettings[ManagementServiceRoot];
            if (string.IsNullOrWhiteSpace(temp)) temp = DefaultRoot;
            // The root becomes the first path segment, so every URI built here starts with it.
            // With the default root, the projects list is api/projects.
            usb.PathComponents.Add(temp);

            temp = ConfigurationManager.AppSettings[ManagementServicePort];
            // The port has no range check here, and a non-numeric setting makes Convert.ToInt32
            // throw FormatException.
            usb.Port = string.IsNullOrWhiteSpace(temp) ? DefaultPort : Convert.ToInt32(temp);

            return usb;
        }

        public static Uri GetUriForModels(string projectId, bool includeDeletedModels = false)
        {
            var usb = CreateStringBuilder();

            usb.PathComponents.Add(UriNames.ProjectsPath);
            usb.PathComponents.Add(projectId);
            usb.PathComponents.Add(UriNames.ModelsPath);

            if (includeDeletedModels)
            {
                // The query is added only on request, so a default call yields
                // projects/{projectId}/models with no query.
                usb.QueryComponents[UriNames.DeletedModelsQuery] = "true";
            }

            return usb.ToUri();
        }

        public static Uri GetUriForModel(string projectId, Guid modelId)
        {
            var usb = CreateStringBuilder();

            usb.PathComponents.Add(UriNames.ProjectsPath);
            usb.PathComponents.Add(projectId);
            usb.PathComponents.Add(UriNames.ModelsPath);
            // Guid.ToString() gives the hyphenated lowercase form, which is the segment the server
            // receives.
            usb.PathComponents.Add(modelId.ToString());

            return usb.ToUri();
        }

        public static Uri GetUrlForProjects(ISet<ProjectVersion> versions)
        {
            var usb = CreateStringBuilder();

            usb.PathComponents.Add(UriNames.ProjectsPath);

            // Versions become their enum names. For example, {V1, V4} gives filter[version]=V1,V4,
            // in the set's enumeration order. An empty set adds no filter, and a null set makes
            // Select throw.
            var versionNames = versions.Select(x => x.ToString());
            if (versionNames.Any())
            {
                string projectFilter = string.Join(",", versionNames);
                usb.QueryComponents.Add("filter[version]", projectFilter);
            }            

            return usb.ToUri();
        }

        public static Uri GetUrlForProject(string projectId)
        {
            var usb = CreateStringBuilder();
            usb.PathComponents.Add(UriNames.ProjectsPath);
            usb.PathComponents.Add(projectId);
            return usb.ToUri();
        }

        public static Uri GetUrlForUser(string userId)
        {
            var usb = CreateStringBuilder();
            usb.PathComponents.Add(UriNames.UsersPath);
            usb.PathComponents.Add(userId);
            return usb.ToUri();
        }

        #endregion
    }
}
