/*
 * A result that is either a success value (L) or a failure value (R), made with Either.Success and
 * Either.Failure. From folds both cases into one value; Map transforms a success and passes a failure on.
 */
using System;

namespace Alsanor.Lambda.Control.Monad
{
    public sealed class Either<L, R>
    {
        private readonly bool _isSuccess;
        private readonly L _success;
        private readonly R _failure;

        internal Either(bool isSuccess, L success, R failure)
        {
            _isSuccess = isSuccess;
            _success = success;
            _failure = failure;
        }

        public bool IsSuccess()
        {
            return _isSuccess;
        }

        public bool IsFailure()
        {
            return !_isSuccess;
        }

        /// <summary>
        /// onSuccess(value) for a success, onFailure(value) for a failure.
        /// </summary>
        public X From<X>(Func<L, X> onSuccess, Func<R, X> onFailure)
        {
            return _isSuccess ? onSuccess(_success) : onFailure(_failure);
        }

        public Either<L2, R> Map<L2>(Func<L, L2> f)
        {
            return _isSuccess ? Either.Success<L2, R>(f(_success)) : Either.Failure<L2, R>(_failure);
        }

        public override string ToString()
        {
            return _isSuccess ? "Success(" + _success + ")" : "Failure(" + _failure + ")";
        }
    }

    public static class Either
    {
        public static Either<L, R> Success<L, R>(L value)
        {
            return new Either<L, R>(true, value, default(R));
        }

        public static Either<L, R> Failure<L, R>(R value)
        {
            return new Either<L, R>(false, default(L), value);
        }
    }
}
