/*
 * A two-component float vector (screen positions) with addition, subtraction and scaling.
 */
namespace Alsanor.Utils.Math
{
    /// <summary>
    /// A float vector for screen positions. It adds +, - and scaling by a float on either side to
    /// the base Vector2&lt;float&gt;. Each operator builds a new Vector2F and leaves its operands
    /// unchanged.
    /// </summary>
    public class Vector2F : Vector2<float>
    {
        public Vector2F()
        {
        }

        public Vector2F(float x, float y) : base(x, y)
        {
        }

        /// <summary>
        /// Works component by component: (1, 2) + (3, 4) gives (4, 6); a null operand throws when
        /// its components are read.
        /// </summary>
        public static Vector2F operator +(Vector2F a, Vector2F b)
        {
            return new Vector2F(a.x + b.x, a.y + b.y);
        }

        public static Vector2F operator -(Vector2F a, Vector2F b)
        {
            return new Vector2F(a.x - b.x, a.y - b.y);
        }

        public static Vector2F operator *(Vector2F a, float f)
        {
            return new Vector2F(a.x * f, a.y * f);
        }

        public static Vector2F operator *(float f, Vector2F a)
        {
            return new Vector2F(a.x * f, a.y * f);
        }
    }
}
