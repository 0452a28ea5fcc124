/*
 * Uploads update packages and downloads backups using the scheme, host and token held in
 * OptimaEEContext. UpdateMAJ uploads the file, then asks the server to start the update. Save
 * starts a backup and polls once per second until the server reports it finished. It then
 * downloads the newest backup into the given folder.
 */
using OPTIMA_EE.Model;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace OPTIMA_EE.Service
{
    public class UploadService
    {
        /// <summary>
        /// Multipart POST to upload.php with the file under "Filedata" plus type, name and
        /// extension fields. Returns true only for a success status code.
        /// </summary>
        async internal Task<bool> UploadUpdate(string filePath, string fileName, string extension, string typeFile)
        {
            var url = OptimaEEContext.Scheme + OptimaEEContext.Host + $"/upload.php";
            using (var client = new HttpClient())
            using (var formData = new MultipartFormDataContent())
            {
                var fs = File.OpenRead(filePath);
                formData.Add(new StreamContent(fs), "Filedata", fileName);
                formData.Add(new StringContent(typeFile), "type");
                formData.Add(new StringContent(fileName), "name");
                formData.Add(new StringContent(extension), "extensionFichier");

                client.DefaultRequestHeaders.Add("Authorization", OptimaEEContext.Api.GetAuthorizationToken());

                var response = await client.PostAsync(url, formData);
                return response.IsSuccessStatusCode;
            }
        }

        public async Task<bool> UpdateMAJ(string filePath, string fileName)
        {
            // A failed upload stops here, before the server is asked to start the update.
            var resultUpload = await UploadUpdate(filePath, fileName, "update", "update");
            if (resultUpload == false)
            {
                return false;
            }
            // The non-generic Post swallows errors, so true here only means the upload succeeded.
            OptimaEEContext.Api.Post($"optimaClient/installation/update/startUpdate/{fileName}", new { });
            return true;
        }


        async public Task<string> Save(string path)
        {
            OptimaEEContext.Api.Post($"optimaClient/installation/backup/startBackup", new { });

            // The polling cursor starts at event 0 and tick 0, and each reply's values are sent
            // with the next request.
            var lastEvenementId = 0;
            long tick = 0;
            var isBackupRunning = true;
            // One-second wait before the first poll and after each poll.
            await Task.Delay(1000);
            while (isBackupRunning)
            {
                RefreshModel refreshModel = OptimaEEContext.Api.Get<RefreshModel>($"optimaClient/main/{lastEvenementId}/{tick}");
                isBackupRunning = refreshModel.IsBackupRunning;
                tick = refreshModel.Tick;
                lastEvenementId = refreshModel.LastEvenementId;
                await Task.Delay(1000);
            }


            BackupsModel backupModel = OptimaEEContext.Api.Get<BackupsModel>($"optimaClient/installation/backup/list");


            // Picks the newest backup by CreatedDate; an empty list makes First throw.
            var lastBackupName = backupModel.Backups.OrderByDescending(x => x.CreatedDate).First().Name;

            var url = OptimaEEContext.Scheme + OptimaEEContext.Host + $"/SFXNet/sauvegardes/" + lastBackupName;
            using (var client = new WebClient())
            {
                var uri = new Uri(url);
                client.Headers.Add("Authorization", OptimaEEContext.Api.GetAuthorizationToken());
                // Saved as the folder, a separator and the backup name, so C:\Backups with x.zip
                // gives C:\Backups\x.zip. The name is returned once the download completes.
                await client.DownloadFileTaskAsync(uri, path + Path.DirectorySeparatorChar + lastBackupName);
                return lastBackupName;
            }
        }

    }
}
