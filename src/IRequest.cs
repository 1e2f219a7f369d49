using System;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    public interface IRequest
    {
        #region Properties

        /// <summary>
        /// Sent as the body on post and put.
        /// </summary>
        Project Project { get; set; }

        /// <summary>
        /// Endpoint to address all requests to, without Authorization URI query.
        /// Should be set to construct default Authorization URL for the request.
        /// </summary>
        Uri UnsignedUri { get; }

        /// <summary>
        /// The service sees this value only if the request body or signer carries it.
        /// </summary>
        int Action { get; set; } // optional parameter that provide additional information about which action being performed 

        #endregion
    }
}
