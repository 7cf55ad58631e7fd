/*
 * Panel view that registers with an optional ControlPanelManager on Awake and unregisters on
 * destroy. Its toggle button flips its visibility, and GetItem finds item views by child name
 * under container.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Menus.ControlPanel.View
{
    public class ControlPanelView : valrovia.ViewSystem.View
    {
        [InjectOptional]
        private ControlPanelManager controller;
        [SerializeField]
        private Button toggleButton;

        [SerializeField]
        private Transform container;

        private void Awake()
        {
            // With InjectOptional the manager may be absent, and then registration is skipped.
            controller?.Register(this);
        }

        public override void Start()
        {
            base.Start();
            toggleButton.onClick.AddListener(OnToggle);
        }

        private void OnDestroy()
        {
            controller?.Unregister(this);
        }

        private void OnToggle()
        {
            SetVisible(!Visible);
        }

        /// <summary>
        /// Looks up a child of container by name. It returns null when no such child exists or the
        /// child has no ControlPanelItemView.
        /// </summary>
        public ControlPanelItemView GetItem(string name)
        {
            var itemTransform = container.Find(name);
            if (!itemTransform)
            {
                return null;
            }

            return itemTransform.GetComponent<ControlPanelItemView>();
        }

        /// <summary>
        /// Does the same lookup as GetItem, but returns null when the child's component is not of
        /// type T.
        /// </summary>
        public T GetItem<T>(string name) where T : ControlPanelItemView
        {
            var itemTransform = container.Find(name);
            if (!itemTransform)
            {
                return null;
            }

            return itemTransform.GetComponent<T>();
        }
    }
}
