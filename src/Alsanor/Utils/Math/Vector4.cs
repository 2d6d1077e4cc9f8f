/*
 * A plain four-component vector of any element type; r, g, b and a name the same components as x, y, z
 * and w, so it also carries a colour (Vector4<float>). Equal when all components are equal.
 */
using System.Collections.Generic;

namespace Alsanor.Utils.Math
{
    public class Vector4<T>
    {
        public T x;
        public T y;
        public T z;
        public T w;

        public Vector4()
        {
        }

        public Vector4(T x, T y, T z, T w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public T r
        {
            get { return x; }
            set { x = value; }
        }

        public T g
        {
            get { return y; }
            set { y = value; }
        }

        public T b
        {
            get { return z; }
            set { z = value; }
        }

        public T a
        {
            get { return w; }
            set { w = value; }
        }

        public override bool Equals(object obj)
        {
            Vector4<T> other = obj as Vector4<T>;
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            return other != null
                && comparer.Equals(x, other.x)
                && comparer.Equals(y, other.y)
                && comparer.Equals(z, other.z)
                && comparer.Equals(w, other.w);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(x, y, z, w);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ", " + w + ")";
        }
    }
}
