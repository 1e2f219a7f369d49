using System;
using System.Collections.Generic;

namespace Autodesk.RevitServer.Management.Client.ObjectModel
{
    /// <summary>
    /// Reflects the firts release version of Revit Server.
    /// </summary>
    public enum ProjectVersion
    {
        /// <summary>
        /// Always the first member (value 0), so a default or unset ProjectVersion is Undefined. As
        /// a filter value it is sent as the text "Undefined".
        /// </summary>
        Undefined,

        /// <summary>
        /// Models are cached on the server.
        /// Shared Models are exposed over HTTP for fast distribution to local users.
        /// </summary>
        V1,

        /// <summary>
        /// Models are read from a network file share
        /// Local users collaborate through the network file share
        /// Enterprise users rely on Revit Server for distribution to their local machines
        /// </summary>
        V2,

        /// <summary>
        /// Revit Server server models supports all project versions
        /// </summary>
        V3,

        /// <summary>
        /// Soft delete support is added as an optional capability.
        /// </summary>
        V4,

        /// <summary>
        /// Supports USN-616 to stream the dependenencies and root models.
        /// </summary>
        V5,

        /// <summary>
        /// Supports USN-575 for url aliuasing, this allows allows revit user to dock OnSite and OnSite users into one server
        /// </summary>
        V6
    }

    /// <summary>
    /// A project as sent to and returned by the service. Version says which capabilities the
    /// project supports.
    /// </summary>
    public class Project
    {
        #region Properties

        public Guid Id { get; set; }

        public ProjectVersion Version { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// May be null when the service sends none.
        /// </summary>
        public IEnumerable<ExternalService> ExternalServices { get; set; }

        #endregion
    }
}
