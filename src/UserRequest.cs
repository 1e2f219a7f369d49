/*
 * Request for one user. The constructor fills placeholder Project and User values. UnsignedUri is
 * rebuilt from the current User.Id on every read, so User must be non-null with its Id set before
 * the request is sent.
 */
using System;
using Autodesk.RevitServer.Management.Client.ObjectModel;

namespace Autodesk.RevitServer.Management.Client
{
    public class UserRequest : IUserRequest
    {
        public UserRequest()
        {
            Project = new Project { Id = Guid.Empty, Name = string.Empty, Version = ProjectVersion.Undefined };
            User = new User { Id = string.Empty };
        }

        public Project Project { get; set; }                

        public User User { get; set; }

        public Uri UnsignedUri
        {
            get { return UriStringBuilderHelper.GetUrlForUser(User.Id); }
        }

        public int Action { get; set; } // optional parameter that provide additional information about which action being performed 
    }
}
