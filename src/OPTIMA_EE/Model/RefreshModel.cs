/*
 * Polling state; UploadService.Save sends Tick and LastEvenementId back to the server until
 * IsBackupRunning is false.
 */
namespace OPTIMA_EE.Model
{
    public class RefreshModel
    {
        public long Tick { get; set; }
        public int LastEvenementId { get; set; }
        public bool IsBackupRunning { get; set; }
    }
}
