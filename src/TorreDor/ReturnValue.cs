/*
 * Mutable holder for one value of type T, shared by reference.
 */
namespace TorreDor
{
    public class ReturnValue<T>
    {
        public T value;
    }
}
