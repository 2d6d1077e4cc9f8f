// Stands in for the Spine runtime's skeleton model (Skeleton, Skin, Bone, Event, ExposedList, AtlasPage): it keeps the
// colour and skin the game sets; there are no bones or attachments to pose.
namespace Spine
{
    public class Skeleton
    {
        public float R = 1f, G = 1f, B = 1f, A = 1f;

        public Skin Skin { get; private set; }

        public void SetSkin(string skinName)
        {
            Skin = new Skin(skinName);
        }

        // Nothing is posed, so there is nothing to reset.
        public void SetSlotsToSetupPose()
        {
        }
    }

    public class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Bone
    {
    }

    public class Event
    {
    }

    public class ExposedList<T>
    {
    }

    public class AtlasPage
    {
    }
}
