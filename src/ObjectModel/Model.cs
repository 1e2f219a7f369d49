/*
 * Plain data record for a model: Guid id, name, lineage and logical path, last editor and edit
 * time, and current users. DeletedTime is nullable, so a model without a deletion time holds null.
 */
using System;

namespace Autodesk.RevitServer.Management.Client.ObjectModel
{
    public class Model
    {
        #region Properties

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string LineageURN { get; set; }

        public string LogicalPath { get; set; }

        public string LastUserEdited { get; set; }

        public DateTime LastTimeModified { get; set; }

        public string[] Users { get; set; }

        public DateTime? DeletedTime { get; set; }

        public string DeletedBy { get; set; }

        #endregion
    }
}
