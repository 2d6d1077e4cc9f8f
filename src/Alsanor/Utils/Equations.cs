/*
 * Easing equations for tweens. Each takes the elapsed time t, the duration d, the start value b and the
 * change c, and gives b at t = 0 and b + c at t = d.
 */
namespace Alsanor.Utils
{
    public static class Equations
    {
        public static float Linear(float t, float d, float b, float c)
        {
            return c * t / d + b;
        }

        public static float QuadEaseIn(float t, float d, float b, float c)
        {
            t /= d;
            return c * t * t + b;
        }

        public static float QuadEaseOut(float t, float d, float b, float c)
        {
            t /= d;
            return -c * t * (t - 2f) + b;
        }

        public static float QuadEaseInOut(float t, float d, float b, float c)
        {
            t /= d / 2f;
            if (t < 1f)
            {
                return c / 2f * t * t + b;
            }
            t -= 1f;
            return -c / 2f * (t * (t - 2f) - 1f) + b;
        }

        public static float CubicEaseOut(float t, float d, float b, float c)
        {
            t = t / d - 1f;
            return c * (t * t * t + 1f) + b;
        }

        public static float SineEaseOut(float t, float d, float b, float c)
        {
            return c * (float)System.Math.Sin(t / d * (System.Math.PI / 2)) + b;
        }

        /// <summary>
        /// Goes out and back in straight lines: at half the duration it has reached part of the change
        /// (0.5 gives half the way), and at the end it is back at the start value b.
        /// </summary>
        public static float LinearTurnBackHalf(float t, float d, float b, float c, float part)
        {
            float half = d / 2f;
            float reached = c * part;
            if (t <= half)
            {
                return reached * t / half + b;
            }
            return reached * (d - t) / half + b;
        }
    }
}
