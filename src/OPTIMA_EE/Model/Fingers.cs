/*
 * Finger codes sent as DoigtId: left hand from 1 (pinky) to 5 (thumb), right hand from 6 (thumb)
 * to 10 (pinky). No member uses 0.
 */
namespace OPTIMA_EE.Model
{
    public enum Fingers
    {
        leftHandThumb = 5,
        leftHandIndexFinger = 4,
        leftHandMiddleFinger = 3,
        leftHandRingFinger = 2,
        leftHandPinky = 1,
        rightHandThumb = 6,
        rightHandIndexFinger = 7,
        rightHandMiddleFinger = 8,
        rightHandRingFinger = 9,
        rightHandPinky = 10,
    }
}
