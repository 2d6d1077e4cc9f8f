/*
 * Value record for moving a Spine bone's angle from start to target over a duration beginning at
 * startTime.
 */
namespace TorreDor
{
    internal struct BoneAnim
    {
        public Spine.Bone bone;
        public float startAngle;
        public float targetAngle;
        public float startTime;
        public float duration;
    }
}
