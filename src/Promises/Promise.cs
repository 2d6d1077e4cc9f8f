/*
 * Combines promises into one: All waits for every result, Any for the first success, and Collect
 * for every input to settle. Each one attaches handlers to every input and passes the outcome and
 * progress to a new Deferred, whose promise it returns. QueueOnMainThread hands callbacks to
 * PromiseService.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Promises
{
	/// <summary>
	/// Promise helpers.
	/// </summary>
	public static class Promise
	{
		/// <summary>
		/// Create a promise from an action.
		/// </summary>
		public static Promise<T> WithAction<T>(Func<T> action)
		{
			return new Deferred<T> { action = action }.RunAsync();
		}

		/// <summary>
		/// Create a promise from a coroutine.
		/// </summary>
		public static Promise<T> WithCoroutine<T>(Func<IEnumerator> coroutine)
		{
			return new Deferred<T> { coroutine = coroutine }.RunAsync();
		}

		/// <summary>
		/// Returns a new promise that it is fulfilled when all the input promises are fulfilled, and it is rejected if any of the inputs is rejected.
		/// </summary>
		public static Promise<T[]> All<T>(params Promise<T>[] promises)
		{
			// Results are stored by input position, so the array stays in input order however the
			// promises finish.
			T[] results = new T[promises.Length];
			int done = 0;

            // Calculate initial progress
		    float progress = 0;
		    // The starting progress is the mean of the inputs, for example 0, 0.5 and 1 give 0.5.
		    foreach (Promise<T> promise in promises) progress += promise.progress;
		    var deferred = new Deferred<T[]> { };
            deferred.Progress(progress / promises.Length);

			// One failure handler is created lazily and shared by every input; the first failure
			// fails the combined promise.
			Promise<T>.Failed onFailed = null;

		    var promisesLength = promises.Length;
		    for (int i = 0; i < promisesLength; i++)
		    {
		        // Copying the index gives each closure its own slot rather than the loop variable.
		        int localIndex = i;
		        Promise<T> promise = promises[localIndex];
		        promise.OnFulfilled += (T result) =>
		        {
		            // Once the combined promise has failed, later results are ignored.
		            if (deferred.state == PromiseState.Pending)
		            {
		                results[localIndex] = result;
		                if (Interlocked.Increment(ref done) == promisesLength)
		                {
		                    deferred.Fulfill(results);
		                }
		            }
		        };
		        promise.OnFailed += onFailed ?? (onFailed = (Exception error) =>
		        {
		            if (deferred.state == PromiseState.Pending)
		            {
		                deferred.Fail(error);
		            }
		        });
		        promise.OnProgressed += (float progress1) =>
		        {
		            if (deferred.state == PromiseState.Pending)
		            {
		                // just recalculate progress
		                progress = 0;
		                // Progress is recomputed from every input's current value rather than
		                // adding deltas, so repeated reports cannot push it past the true mean.
		                foreach (Promise<T> remainingPromise in promises) progress += remainingPromise.progress;
		                deferred.Progress(progress / promises.Length);
		            }
		        };
		    }

		    return deferred.promise;
		}

		/// <summary>
		/// Returns a new promise that it is fulfilled when any of the input promises is fulfilled. If all of the input promises are rejected, the promise is rejected as well.
		/// </summary>
		public static Promise<T> Any<T>(params Promise<T>[] promises)
		{
			// Any reports the highest input progress, for example 0.2 and 0.7 give 0.7.
			Deferred<T> deferred = new Deferred<T>();
			int failed = 0;

		    float progress = 0;
		    foreach (Promise<T> promise in promises)
		        if (promise.progress > progress) progress = promise.progress;
		    deferred.Progress(progress);

		    int promisesLength = promises.Length;
		    for (int i = 0; i < promisesLength; i++)
		    {
		        int localIndex = i;
		        Promise<T> promise = promises[localIndex];
		        promise.OnFulfilled += (T result) =>
		        {
		            if (deferred.state == PromiseState.Pending)
		            {
		                deferred.Fulfill(result);
		            }
		        };
		        promise.OnFailed += (Exception error) =>
		        {
		            if (deferred.state == PromiseState.Pending)
		            {
		                // Only when every input has failed does the result fail, with
		                // PromiseAnyException and not the inputs' own errors.
		                Interlocked.Increment(ref failed);
		                if (failed == promisesLength)
		                {
		                    deferred.Fail(new PromiseAnyException());
		                }
		            }
		        };
		        promise.OnProgressed += (float progress1) =>
		        {
		            if (deferred.state == PromiseState.Pending)
		            {
		                progress = 0;
		                foreach (Promise<T> remainingPromise in promises)
		                    if (remainingPromise.progress > progress) progress = remainingPromise.progress;
		                deferred.Progress(progress);
		            }
		        };
		    }

		    return deferred.promise;
		}


		/// <summary>
		/// Returns a new promise that it is fulfilled when all the input promises are fulfilled. 
		/// The result value of all the input promises are passed as an Array.
		/// It puts null in place of promises that failed by default.
		/// </summary>
		public static Promise<object[]> Collect(params Promise<object>[] promises)
		{
			// Slots of failed promises keep their default null, and a failed input counts as done.
			object[] results = new object[promises.Length];
			int done = 0;

            // Calculate initial progress
			var progress = 0f;
			foreach (var promise in promises) progress += promise.progress;

			var deferred = new Deferred<object[]> { };
			deferred.Progress(progress / promises.Length);

			var promisesLength = promises.Length;
		    for (int i = 0; i < promisesLength; i++)
		    {
		        var localIndex = i;
		        var promise = promises[localIndex];
		        promise.OnFulfilled += result =>
		        {
		            results[localIndex] = result;
		            Interlocked.Increment(ref done);
		            if (done == promisesLength) deferred.Fulfill(results);
		        };
		        promise.OnFailed += error =>
		        {
		            // a failed promise counts as complete for progress
		            var tprogress = 0f;
		            // A failed input counts as fully complete, for example with two inputs, one
		            // failed and one at 0.4, progress is (1 + 0.4) / 2 = 0.7.
		            foreach (Promise<object> remainingPromise in promises)
		                tprogress += (remainingPromise.state == PromiseState.Failed) ? 1 : remainingPromise.progress;

		            deferred.Progress(tprogress / promisesLength);
		            Interlocked.Increment(ref done);
		            if (done == promisesLength) deferred.Fulfill(results);
		        };
		        promise.OnProgressed += progress1 =>
		        {
		            var tprogress = 0f;
		            foreach (Promise<object> remainingPromise in promises)
		                tprogress += (remainingPromise.state == PromiseState.Failed) ? 1 : remainingPromise.progress;

		            deferred.Progress(tprogress / promisesLength);
		        };
		    }

		    return deferred.promise;
		}
	}

	/// <summary>
	/// Promise extensions
	/// </summary>
	public static class PromiseExtensions
	{
		/// <summary>
		/// Queue callbacks on the Unity main thread.
		/// </summary>
		public static Promise<T> QueueOnMainThread<T>(this Promise<T> promise, Promise<T>.Fulfilled onFulfilled, Promise<T>.Failed onFailed = null, Promise<T>.Progressed onProgressed = null)
		{
			// The callbacks are registered with PromiseService and the same promise is returned,
			// so calls can be chained.
			PromiseService.AddPromise<T>(promise, onFulfilled, onFailed, onProgressed);
			return promise;
		}
	}

	/// <summary>
	/// Promise exception thrown when none of the promises in Promise.Any is fulfilled.
	/// </summary>
	public class PromiseAnyException : Exception
	{
		public PromiseAnyException()
			: base("All promises did fail!")
		{
		}
	}
}
