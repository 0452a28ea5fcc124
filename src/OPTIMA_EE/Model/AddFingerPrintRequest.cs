/*
 * Fingerprint enrolment request; BadgeService fills Empreinte with comma-separated decimal bytes.
 */
namespace OPTIMA_EE.Model
{
    public class AddFingerPrintRequest
    {
        public long NumeroBadge { get; internal set; }
        public string Empreinte { get; internal set; }
        public int DoigtId { get; internal set; }
        public int TypeEnroleur { get; internal set; }
    }
}
