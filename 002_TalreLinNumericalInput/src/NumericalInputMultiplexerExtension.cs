/*
 * Adds hiding and non-throwing request helpers to the multiplexer interface. The request helpers
 * forward to the matching Request overload and wrap it with UniTask's SuppressCancellationThrow. A
 * cancelled request, such as one whose input was hidden, then comes back as a tuple instead of an
 * exception.
 */
using Cysharp.Threading.Tasks;
using TalreLin.NumericalInput.Interfaces;
using UnityEngine;

namespace TalreLin.NumericalInput
{
    public static class NumericalInputMultiplexerExtension
    {
        /// <summary>
        /// Throws ArgumentException when no registered input matches T and the input type, because
        /// SetVisible does.
        /// </summary>
        public static void Hide<T>(this INumericalInputMultiplexer inputMultiplexer, TalreLin.NumericalInput.InputType.NumericalInputType inputType = null)
        {
            inputMultiplexer.SetVisible<T>(false, inputType);
        }

        public static void Hide<T>(this INumericalInputMultiplexer inputMultiplexer, INumericalInput<T> input)
        {
            // Unlike the lookup variant, a null input is ignored rather than throwing.
            if (input == null) return;

            inputMultiplexer.SetVisible(input, false);
        }

        /// <summary>
        /// The tuple holds the cancelled flag and the value. A cancelled request yields (true,
        /// default), and a validated one yields (false, entered value).
        /// </summary>
        public static async UniTask<(bool, TValue)> RequestInput<TValue>(this INumericalInputMultiplexer inputMultiplexer, TValue correctValue,  TalreLin.NumericalInput.InputType.NumericalInputType inputType = null)
        {
            return await inputMultiplexer.Request(correctValue, inputType).SuppressCancellationThrow();
        }

        public static async UniTask<(bool, TValue)> RequestInput<TValue>(this INumericalInputMultiplexer inputMultiplexer, TalreLin.NumericalInput.InputType.NumericalInputType inputType = null)
        {
            return await inputMultiplexer.Request<TValue>(inputType).SuppressCancellationThrow();
        }
        
        public static async UniTask<(bool, TValue)> RequestInput<TValue>(this INumericalInputMultiplexer inputMultiplexer, INumericalInput<TValue> input)
        {
            return await inputMultiplexer.Request(input).SuppressCancellationThrow();
        }
        
        public static async UniTask<(bool, TValue)> RequestInput<TValue>(this INumericalInputMultiplexer inputMultiplexer, INumericalInput<TValue> input, TValue correctValue)
        {
            return await inputMultiplexer.Request(input, correctValue).SuppressCancellationThrow();
        }
    }
}
