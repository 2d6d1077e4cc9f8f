/*
 * Values of the "state" parameter of the companion head animator: the head flies out when a skill
 * starts and back in after it has been shown. 0 is the animator's resting value.
 */
namespace TorreDor
{
    public enum CompanionSkillHeadState
    {
        FlyOut = 1,
        FlyIn = 2
    }
}
