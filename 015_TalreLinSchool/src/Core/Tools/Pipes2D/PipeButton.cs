/*
 * Base for a UI button that asks for entities to be created. In Start it registers with the
 * injected control-panel controller, caches its Button and CanvasGroup, hooks the click and then
 * calls the subclass Init. Clicks and creation requests only raise events carrying the button;
 * listeners decide what to create. SetActive fades the button and toggles whether it can be
 * clicked.
 */
using System;
using TalreLin.School.Core.Menus.ControlPanel;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Core.Tools.Pipes2D
{
    /// <summary>
    /// Button used to controll the number of numbers generated.
    /// </summary>
    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class PipeButton : MonoBehaviour, IPipeButton
    {
        [Inject] ControlPanelInputPipeController pipeController;
        
        [SerializeField] private bool useNumericalInput = true;

        /// <summary>
        /// Number of entities requested; subclasses set it before raising creation events.
        /// </summary>
        [SerializeField] protected int value;
        private Button button;
        private CanvasGroup canvasGroup;

        public abstract Type pipeType { get; }
        protected abstract void Init();

        public event Action<IPipe> onClick;
        public event Action<IPipeButton> onCreateByClick;
        public event Action<IPipeButton, int> onCreateByInput;

        public bool UseNumericalInput => useNumericalInput;
        
        public int Value => value;

        /// <summary>
        /// The digit position of value, rounded up: 5 gives log10 0.70 and so 1, 10 gives 1, 100
        /// gives 2, and 1 gives 0. Zero is handled apart because log10(0) is minus infinity.
        /// </summary>
        public int Place => value != 0 ? Mathf.CeilToInt(Mathf.Log10(value)) : 0;

        public Transform Transform => transform;

        private void Start()
        {
            pipeController.Register(this);
            canvasGroup = GetComponent<CanvasGroup>();
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
            // Init runs last, so subclasses can use the cached components and the registered
            // controller.
            Init();
        }

        protected virtual void OnDestroy()
        {
            // The null check covers a destroy before Start, when button was never cached.
            button?.onClick.RemoveListener(OnClick);
        }

        private void OnClick()
        {
            onClick?.Invoke(this);
        }

        public virtual void CreateNumByClick()
        {
            OnCreateByClick();
        }

        protected void OnCreateByClick()
        {
            onCreateByClick?.Invoke(this);
        }

        public virtual void CreateNumsByInput(int val)
        {
            OnCreateByInput(val);
        }

        protected void OnCreateByInput(int val)
        {
            onCreateByInput?.Invoke(this, val);
        }

        public void SetActive(bool active)
        {
            // Nothing changes if the state already matches, so repeated calls start no new fade.
            if(button.interactable == active) return;
            // Killing running tweens stops an earlier fade from fighting this one.
            canvasGroup.DOKill();
            canvasGroup.DOFade(active ? 1 : 0, 0.2f);
            button.interactable = active;
        }
    }
}
