/*
 * Awaits a batch of UniTasks so that every task runs to completion and a failure is recorded
 * rather than ending the wait. Each task is wrapped to yield a ResultOrException, and the array
 * keeps the input order.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Synchronization.Utilities
{
    public static class UniTaskExtensions
    {
        public class ResultOrException<T>
        {
            public bool IsSuccess { get; }

            public T Result { get; }

            public Exception Exception { get; }

            public ResultOrException(T result)
            {
                IsSuccess = true;
                Result = result;
            }

            public ResultOrException(Exception ex)
            {
                IsSuccess = false;
                Exception = ex;
            }
        }

        public static UniTask<ResultOrException<T>[]> WhenAllOrException<T>(this IEnumerable<UniTask<T>> tasks)
        {
            return UniTask.WhenAll(tasks.Select(WrapResultOrException));
        }

        /// <summary>
        /// Catches every exception, including cancellation, so a cancelled task appears as a failed
        /// entry.
        /// </summary>
        private static async UniTask<ResultOrException<T>> WrapResultOrException<T>(UniTask<T> task)
        {
            try
            {
                return new ResultOrException<T>(await task);
            }
            catch (Exception ex)
            {
                return new ResultOrException<T>(ex);
            }
        }
    }
}
