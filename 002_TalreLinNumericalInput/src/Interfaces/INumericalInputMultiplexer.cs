/*
 * Declares a registry of numerical inputs that can show, hide, look up and cancel them. Its
 * Request overloads return a UniTask<T> for a value, choosing an input by value type and an
 * optional NumericalInputType or taking one directly, with an optional target value.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TalreLin.NumericalInput.InputType;

namespace TalreLin.NumericalInput.Interfaces
{
    public interface INumericalInputMultiplexer
    {
        void Register(INumericalInput input);
        void Unregister(INumericalInput input);
        INumericalInput<T> SetVisible<T>(bool visible, NumericalInputType inputType = null);
        void SetVisible<T>(INumericalInput<T> input, bool visible);
        UniTask<T> Request<T>(NumericalInputType inputType = null);
        UniTask<T> Request<T>(T targetValue, NumericalInputType inputType = null);
        UniTask<T> Request<T>(INumericalInput<T> input);
        UniTask<T> Request<T>(INumericalInput<T> input, T targetValue);
        void CancelRequest(INumericalInput input);
        INumericalInput<T> GetInput<T>(NumericalInputType inputType = null);
        IEnumerable<INumericalInput> Inputs { get; }
        IEnumerable<INumericalInput<T>> GetInputs<T>();
    }
}
