/*
 * Plain data record for a user: a string id and an authorization flag.
 */
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client.ObjectModel
{
    public class User
    {
        #region Properties

        public string Id { get; set; }

        public bool IsAuthorized { get; set; }

        #endregion
    }
}
