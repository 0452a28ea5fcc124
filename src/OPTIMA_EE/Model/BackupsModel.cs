/*
 * Backup list returned by the server; UploadService downloads the entry with the latest
 * CreatedDate.
 */
using System;
using System.Collections.Generic;

namespace OPTIMA_EE.Model
{
    public class BackupsModel
    {
        public List<BackupModel> Backups { get; set; }
    }

    public class BackupModel
    {
        public string Name { get; set; }
        public DateTime CreatedDate { get; set; }


    }
}
