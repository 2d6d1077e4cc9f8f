/*
 * An optional value: Maybe.Just(x) holds x, Maybe.Nothing<T>() holds none, and Maybe.Return(x) is Nothing
 * for a null x. Map transforms a held value; ValueOr gives it or a fallback.
 */
using System;

namespace Alsanor.Lambda.Control.Monad
{
    public struct Maybe<T>
    {
        private readonly bool _hasValue;
        private readonly T _value;

        internal Maybe(T value)
        {
            _hasValue = true;
            _value = value;
        }

        public bool IsJust
        {
            get { return _hasValue; }
        }

        public bool IsNothing
        {
            get { return !_hasValue; }
        }

        /// <summary>
        /// Just f(value) when there is a value, Nothing otherwise.
        /// </summary>
        public Maybe<U> Map<U>(Func<T, U> f)
        {
            return _hasValue ? new Maybe<U>(f(_value)) : new Maybe<U>();
        }

        internal T ValueOrDefault(T fallback)
        {
            return _hasValue ? _value : fallback;
        }

        public override string ToString()
        {
            return _hasValue ? "Just(" + _value + ")" : "Nothing";
        }
    }

    public static class Maybe
    {
        public static Maybe<T> Just<T>(T value)
        {
            return new Maybe<T>(value);
        }

        public static Maybe<T> Nothing<T>()
        {
            return new Maybe<T>();
        }

        /// <summary>
        /// Just value, or Nothing when value is null.
        /// </summary>
        public static Maybe<T> Return<T>(T value)
        {
            return value == null ? new Maybe<T>() : new Maybe<T>(value);
        }

        /// <summary>
        /// The held value, or fallback for Nothing.
        /// </summary>
        public static T ValueOr<T>(this Maybe<T> maybe, T fallback)
        {
            return maybe.ValueOrDefault(fallback);
        }
    }
}
