using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.NumericalInput
{
    /// <summary>
    /// The keys of a keypad: each key button calls one of the methods below, and the keypad
    /// listens to the matching event.
    /// </summary>
    public class NumericalInputKeyController : MonoBehaviour
    {
        public UnityEvent<int> onNumberKeyDown = new UnityEvent<int>();
        public UnityEvent onEnterKeyDown = new UnityEvent();
        public UnityEvent onBackspaceKeyDown = new UnityEvent();
        public UnityEvent onDeleteKeyDown = new UnityEvent();
        public UnityEvent onDotKeyDown = new UnityEvent();
        public UnityEvent onInverSignKeyDown = new UnityEvent();

        public void NumberKeyDown(int digit) => onNumberKeyDown.Invoke(digit);
        public void EnterKeyDown() => onEnterKeyDown.Invoke();
        public void BackspaceKeyDown() => onBackspaceKeyDown.Invoke();
        public void DeleteKeyDown() => onDeleteKeyDown.Invoke();
        public void DotKeyDown() => onDotKeyDown.Invoke();
        public void InverSignKeyDown() => onInverSignKeyDown.Invoke();
    }
}
