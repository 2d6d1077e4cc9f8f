/*
 * A plain two-component vector of any element type (e.g. board grid coordinates as Vector2<int>).
 * Equal when both components are equal.
 */
using System.Collections.Generic;

namespace Alsanor.Utils.Math
{
    public class Vector2<T>
    {
        public T x;
        public T y;

        public Vector2()
        {
        }

        public Vector2(T x, T y)
        {
            this.x = x;
            this.y = y;
        }

        public override bool Equals(object obj)
        {
            Vector2<T> other = obj as Vector2<T>;
            return other != null
                && EqualityComparer<T>.Default.Equals(x, other.x)
                && EqualityComparer<T>.Default.Equals(y, other.y);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(x, y);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
