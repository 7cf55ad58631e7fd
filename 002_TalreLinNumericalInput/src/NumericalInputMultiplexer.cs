/*
 * Keeps a registry of numerical input views and turns showing one into an awaitable request for a
 * value. A caller picks an input by value type and optional input type, or passes one directly.
 * The multiplexer shows it, sets or clears its target value, then checks each frame until the
 * input reports a validated value. Each input has at most one pending request, tracked by a
 * cancellation source. Hiding the input, unregistering it, starting another request on it or
 * disposing the multiplexer cancels the wait, and the awaiting caller gets an
 * OperationCanceledException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.NumericalInput.Interfaces;
using UnityEngine;
using Zenject;

namespace TalreLin.NumericalInput
{
    public class NumericalInputMultiplexer : INumericalInputMultiplexer, IDisposable
    {
        public IEnumerable<INumericalInput> Inputs { get { return inputs; } }

        private readonly List<INumericalInput> inputs = new List<INumericalInput>();
        /// <summary>
        /// Holds one entry per input with a pending request. The entry is removed when the request
        /// is cancelled or finishes.
        /// </summary>
        private readonly Dictionary<INumericalInput, CancellationTokenSource> inputRequestCancellationMap =
            new Dictionary<INumericalInput, CancellationTokenSource>();

        public void Dispose()
        {
            // Keys are copied first because CancelRequest removes entries from the dictionary
            // being walked.
            foreach (var input in inputRequestCancellationMap.Keys.ToArray())
            {
                CancelRequest(input);
            }

            inputs.Clear();
        }

        public void Register(INumericalInput input)
        {
            // Duplicate registration is ignored, so each input appears once in lookup order.
            if (inputs.Contains(input)) return;

            inputs.Add(input);
        }

        public void Unregister(INumericalInput input)
        {
            if (!inputs.Contains(input)) return;

            CancelRequest(input);
            inputs.Remove(input);
        }

        public INumericalInput<T> SetVisible<T>(bool visible, TalreLin.NumericalInput.InputType.NumericalInputType inputType = null)
        {
            var input = GetInput<T>(inputType);
            SetVisible(input, visible);
            return input;
        }

        public void SetVisible<T>(INumericalInput<T> input, bool visible)
        {
            // A null input here means no registered input matched the lookup.
            if (input == null) throw new ArgumentException($"Can't find current numerical input of type {typeof(T)}");

            if (!visible) CancelRequest(input);

            // Any exception from the view's own SetVisible is swallowed and logged as a destroyed
            // input.
            try
            {
                input.SetVisible(visible);
            }
            catch
            {
                Debug.LogWarning($"Numerical input of type {typeof(T)} has been destroyed");
            }
        }

        public async UniTask<T> Request<T>(InputType.NumericalInputType inputType = null)
        {
            var input = SetVisible<T>(true, inputType);
            // The flag is set on every request because the same input object is reused across
            // calls.
            input.HasTargetValue = false;

            return await RequestInput(input);
        }

        public async UniTask<T> Request<T>(T targetValue, InputType.NumericalInputType inputType = null)
        {
            var input = SetVisible<T>(true, inputType);
            input.HasTargetValue = true;
            input.TargetValue = targetValue;
            
            return await RequestInput(input);
        }

        public async UniTask<T> Request<T>(INumericalInput<T> input)
        {
            SetVisible(input, true);
            input.HasTargetValue = false;
            
            return await RequestInput(input);
        }
        
        public async UniTask<T> Request<T>(INumericalInput<T> input, T targetValue)
        {
            SetVisible(input, true);
            input.HasTargetValue = true;
            input.TargetValue = targetValue;
            
            return await RequestInput(input);
        }

        private async UniTask<T> RequestInput<T>(INumericalInput<T> input)
        {
            // A second request on the same input cancels the first, whose awaiter then throws.
            CancelRequest(input);

            var tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;

            inputRequestCancellationMap[input] = tokenSource;

            var value = default(T);
            var validated = false;

            try
            {
                input.onValueValidated -= Acknowledge;
                input.onValueValidated += Acknowledge;

                input.OnVisibleChange -= OnInputVisibilityChanged;
                input.OnVisibleChange += OnInputVisibilityChanged;

                // Checks the flag once per Update until Acknowledge sets it. Cancelling the token
                // ends the wait with an exception.
                await UniTask.WaitUntil(() => validated, PlayerLoopTiming.Update, token);
            }
            catch (OperationCanceledException e)
            {
                Debug.LogWarning("OperationCanceledException thrown with message: " + e.Message);
                throw;
            }
            finally
            {
                input.onValueValidated -= Acknowledge;
                
                tokenSource.Dispose();
                // The entry is removed only if it still belongs to this request, since a newer
                // request may have replaced it.
                if (inputRequestCancellationMap.TryGetValue(input, out var current) && current == tokenSource) inputRequestCancellationMap.Remove(input);
            }
            
            return value;

            // Stops watching visibility once a value arrives, so hiding the input before the next
            // frame's check does not cancel a request that already has its value.
            void Acknowledge(T v)
            {
                input.OnVisibleChange -= OnInputVisibilityChanged;

                validated = true;
                value = v;
            }

            // Hiding the input while waiting cancels this request and detaches both handlers.
            void OnInputVisibilityChanged(valrovia.ViewSystem.IView view)
            {
                if (view.Visible) return;

                CancelRequest(input);
                input.onValueValidated -= Acknowledge;
                input.OnVisibleChange -= OnInputVisibilityChanged;
            }
        }

        public void CancelRequest(INumericalInput input)
        {
            if (!inputRequestCancellationMap.ContainsKey(input)) return;

            inputRequestCancellationMap[input].Cancel();
            inputRequestCancellationMap.Remove(input);
        }

        public INumericalInput<T> GetInput<T>(TalreLin.NumericalInput.InputType.NumericalInputType inputType = null)
        {
            // Returns the first registered input whose ValueType is T, also matching InputType
            // when one is given. Yields null if nothing matches or the match is not an
            // INumericalInput<T>.
            return inputType == null ? inputs.FirstOrDefault(i => i.ValueType == typeof(T)) as INumericalInput<T> : inputs.FirstOrDefault(i => i.ValueType == typeof(T) && i.InputType == inputType) as INumericalInput<T>;
        }

        public IEnumerable<INumericalInput<T>> GetInputs<T>()
        {
            // Matches by the implemented generic interface rather than by ValueType.
            return inputs.OfType<INumericalInput<T>>();
        }
    }
}
