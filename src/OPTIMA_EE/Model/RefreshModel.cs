namespace OPTIMA_EE.Model
{
    public class RefreshModel
    {
        public long Tick { get; internal set; }
        public int LastEvenementId { get; internal set; }
        public bool IsBackupRunning { get; internal set; }
    }
}
