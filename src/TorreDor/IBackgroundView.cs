/*
 * Contract for the mediated background view: it takes an asset path, a Vector4<float> color, and
 * on/off switches for editor mode and a last hurrah animation.
 */
using Alsanor.Strange.Mediators;
using Alsanor.Utils.Math;

namespace TorreDor
{
    public interface IBackgroundView : IMediatableView
    {
        void SetBackground(string path);
        void SwitchToEditorMode(bool activated);
        void SetBackgroundColor(Vector4<float> color);
        void SetLastHurrahBackgroundAnimation(bool active);
    }
}
