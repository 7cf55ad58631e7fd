/*
 * Sends clicks on registered pipes either straight to the pipe or through a numerical input popup,
 * depending on the current style. SetStyle chooses which multiplexer input is used: none for Pipe,
 * otherwise the writing or the keyboard input type. When a pipe is clicked in a non-Pipe style,
 * the popup opens, the pipe clicks are blocked, the returned value is awaited and applied to that
 * pipe, and then the popup is hidden and the pipes are unblocked.
 */
using UnityEngine;
using TalreLin.NumericalInput;
using TalreLin.School.Core.Tools.Pipes2D;
using TalreLin.NumericalInput.Interfaces;
using System.Collections.Generic;
using TalreLin.NumericalInput.InputType;

namespace TalreLin.School.Core.Menus.ControlPanel
{
    public class ControlPanelInputPipeController : MonoBehaviour, Interface.IControlPanelInputStyleController
    {
        /// <summary>
        /// Optional injection. When no multiplexer is bound, every numerical path is skipped and
        /// clicks always go straight to the pipe.
        /// </summary>
        [global::Zenject.InjectOptional]
        private NumericalInputMultiplexer inputMultiplexer;
        [SerializeField]
        private NumericalInputType textInputType;
        [SerializeField]
        private NumericalInputType writeInputType;

        /// <summary>
        /// Registered pipes, kept so that OnDestroy can unsubscribe from each one.
        /// </summary>
        private readonly List<IPipe> pipes = new List<IPipe>();
        private INumericalInput<uint> currentInput;

        public enum Style
        {
            Pipe,
            Write,
            Keyboard
        }
        public IPipe CurrentPipe { get; private set; }
        public Style CurrentStyle { get; private set; }
        /// <summary>
        /// While true, pipe clicks are ignored. SetInputVisible keeps it equal to whether the popup
        /// is shown.
        /// </summary>
        public bool BlockPipe { get; set; }
        public event System.Action<int> onValidate;
        public event System.Action<bool> onInputVisibleChanged;

        /// <summary>
        /// Registering the same pipe twice does nothing, so its click handler is never subscribed
        /// twice.
        /// </summary>
        public void Register(IPipe pipe)
        {
            if(pipes.Contains(pipe))
            {
                return;
            }
            pipes.Add(pipe);
            pipe.onClick += PipeClicked;
        }

        public void UnRegister(IPipe pipe)
        {
            if(!pipes.Contains(pipe))
            {
                return;
            }
            pipe.onClick -= PipeClicked;
            pipes.Remove(pipe);
        }

        private void OnDestroy()
        {
            foreach (IPipe pipe in pipes)
            {
                pipe.onClick -= PipeClicked;
            }
        }

        /// <summary>
        /// The int is cast to uint, so a negative value wraps around. For example, -1 becomes
        /// 4294967295.
        /// </summary>
        public void SetMaxValue(int _val)
        {
            if (inputMultiplexer == null)
                return;

            var inputs = inputMultiplexer.GetInputs<uint>();
            foreach (var input in inputs)
            {
                input.MaxValue = (uint)_val;
            }
        }

        public void SetInputVisible(bool visible)
        {
            if (inputMultiplexer == null)
                return;

            BlockPipe = visible;

            if (visible)
            {
                OpenInputAndRequest();
            }
            else
            {
                inputMultiplexer.Hide(currentInput);
            }

            onInputVisibleChanged?.Invoke(visible);
        }

        /// <summary>
        /// This is async void, so the caller does not wait for it. On cancel, the popup is just
        /// hidden. On a value, the number is applied to the pipe that was clicked last, onValidate
        /// is raised, and then the popup is hidden.
        /// </summary>
        private async void OpenInputAndRequest()
        {
            if (currentInput.Visible)
            {
                return;
            }
            // Resets the popup's anchored position to the origin every time it opens.
            currentInput.Root.anchoredPosition = Vector2.zero;
            var requestTask = inputMultiplexer.RequestInput(currentInput);
            (bool cancel, uint value) = await requestTask;
            if (cancel)
            {
                SetInputVisible(false);
                return;
            }
            
            int iValue = (int)value;

            CurrentPipe.CreateNumsByInput(iValue);
            onValidate?.Invoke(iValue);
            SetInputVisible(false);
        }

        public bool IsVisible()
        {
            return currentInput?.Visible == true;
        }

        /// <summary>
        /// Pipe leaves currentInput null. Write uses writeInputType and Keyboard uses
        /// textInputType. Without a multiplexer only the style is stored.
        /// </summary>
        public void SetStyle(Style style)
        {   
            CurrentStyle = style;
            if (inputMultiplexer != null)
            {
                currentInput = CurrentStyle == Style.Pipe
                    ? null
                    : inputMultiplexer.GetInput<uint>(CurrentStyle == Style.Write
                        ? writeInputType
                        : textInputType);   
            }
        }

        /// <summary>
        /// Stores the clicked pipe as CurrentPipe before branching, because the async input later
        /// applies its value to CurrentPipe.
        /// </summary>
        private void PipeClicked(IPipe pipe)
        {
            if (BlockPipe)
            {
                return;
            }
            
            CurrentPipe = pipe;
            if (CurrentStyle != Style.Pipe && CurrentPipe.UseNumericalInput && inputMultiplexer != null)
            {
                SetInputVisible(!IsVisible());
            }
            else
            {
                CurrentPipe.CreateNumByClick();
            }
        }
    }
}
