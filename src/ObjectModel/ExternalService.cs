namespace Autodesk.RevitServer.Management.Client.ObjectModel
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents an external service.
    /// </summary>
    public class ExternalService
    {
        /// <summary>Server ID for this external service</summary>
        public string Id { get; set; }

        /// <summary>Friendly name for this external service</summary>
        public string Name { get; set; }

        /// <summary>Key-Value pairs of relevant service data</summary>
        public Dictionary<string, object> Data { get; set; }
    }
}
