/*
 * Spawns classroom tools from control-panel buttons and toggles, capping how many spawned objects
 * may exist at once. Each button handler picks a spawn position from the highest trash can and a
 * rotating X slot, then calls Create, which instantiates through Zenject, records the object in
 * the created list, raises the creation events and registers the object with every trash. The
 * trashes report deletions back, and those callbacks turn the Ardoise and CentiBox toggles off so
 * they match the scene. Update re-reads the live count each frame and enables or disables the
 * panel controls when the count crosses the limit.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Core.Tools.DisplaceableTools.Scripts;
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Core.Valuables.Scripts;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Menus.ControlPanel
{
    /// <summary>
    /// Start reads the manager from this same GameObject, so the attribute guarantees it exists.
    /// </summary>
    [RequireComponent(typeof(ControlPanelManager))]
    public class ControlPanelCreateController : MonoBehaviour
    {
        /// <summary>
        /// Zenject instantiator, used so that spawned prefabs get their dependencies injected.
        /// </summary>
        [Inject]
        private IInstantiator instantiator;

        [SerializeField]
        private Transform container;

        [SerializeField]
        private GameObject scannerPrefab;
        
        [SerializeField]
        private GameObject ardoisePrefab;
        
        [SerializeField]
        private GameObject cachePrefab;
        
        [SerializeField]
        private GameObject boxPrefab;
        
        [SerializeField]
        private GameObject doubleBoxPrefab;
        
        [SerializeField]
        private GameObject centiBoxPrefab;
        
        [SerializeField]
        private GameObject ghostVerticalPrefab;
        
        [SerializeField]
        private GameObject teacherBlackBoardPrefab;
        
        /// <summary>
        /// Highest Y among all trashes, found in Start. With no trash it stays at float.MinValue,
        /// so every spawn height falls back to its Mathf.Max floor.
        /// </summary>
        private float trashY = float.MinValue;

        
        [SerializeField]
        private Vector2 resizableBoxSize = new Vector2(3, 3);
        
        [SerializeField]
        private int createdElementsLimit = 10;

        /// <summary>
        /// Starts at -1, which no real count can equal, so the first Update always applies the
        /// interactable state.
        /// </summary>
        private int createdCountCache = -1;

        private ControlPanel.View.ControlPanelButtonItemView boxButton;
        private ControlPanel.View.ControlPanelButtonItemView doubleBoxButton;
        private ControlPanel.View.ControlPanelToggleItemView centiBoxToggle;
        private GameObject centiBox;
        private ControlPanel.View.ControlPanelButtonItemView ghostVerticalButton;
        private GameObject ardoise;
        
        /// <summary>
        /// Raised after every successful Create, before OnCreateObject and before the object is
        /// registered with the trashes.
        /// </summary>
        public event Action OnCreate;
        public event Action<GameObject> OnCreateObject;
        /// <summary>
        /// Raised only when the spawned object has a ValuableBase, someone listens, and Create was
        /// called with tryRegisterValuable true.
        /// </summary>
        public event Action<ValuableBase> OnCreateValuableTool;

        /// <summary>
        /// Next spawn X. IncrementCreationX moves it along the slots 0, 2, 4, 6, -6, -4, … so that
        /// new objects do not stack on each other.
        /// </summary>
        private float posX = 0;

        private readonly List<GameObject> created = new List<GameObject>();
        /// <summary>
        /// Count of spawned objects that still exist. Destroyed Unity objects compare equal to
        /// null, so they are pruned before counting, and the limit frees up as soon as an object is
        /// destroyed.
        /// </summary>
        public int CreatedCount
        {
            get
            {
                created.RemoveAll(go => go == null);
                return created.Count;
            }
        }

        private Trash[] trashes;
        private int currentElements;
        private ControlPanelManager controller;
        
        /// <summary>
        /// Each of these properties searches the manager by item name on every access. They stay
        /// null until Start assigns controller.
        /// </summary>
        public View.ControlPanelButtonItemView ScannerButton => controller.GetControlPanelItem<View.ControlPanelButtonItemView>("Scanner");
        public View.ControlPanelToggleItemView ArdoiseToggle => controller.GetControlPanelItem<View.ControlPanelToggleItemView>("Ardoise");
        public View.ControlPanelButtonItemView CacheButton => controller.GetControlPanelItem<View.ControlPanelButtonItemView>("Cache");
        public View.ControlPanelButtonItemView BoxButton => controller.GetControlPanelItem<View.ControlPanelButtonItemView>("Box");
        public View.ControlPanelButtonItemView DoubleBoxButton => controller.GetControlPanelItem<View.ControlPanelButtonItemView>("DoubleBox");
        public View.ControlPanelToggleItemView CentiBoxToggle => controller.GetControlPanelItem<View.ControlPanelToggleItemView>("CentiBox");
        public View.ControlPanelButtonItemView GhostVerticalButton => controller.GetControlPanelItem<View.ControlPanelButtonItemView>("GhostVertical");
        public View.ControlPanelButtonItemView TeacherBlackBoardButton => controller.GetControlPanelItem<View.ControlPanelButtonItemView>("TeacherBlackBoard");

        /// <summary>
        /// controller must be assigned first, because every property below reads it. Each spawn
        /// also looks at trashes, so Start must run before any click.
        /// </summary>
        private void Start()
        {
            controller = GetComponent<ControlPanelManager>();

            ScannerButton.Button.onClick.AddListener(OnCreateScannerClick);
            CacheButton.Button.onClick.AddListener(OnCreateCacheClick);
            ArdoiseToggle.Toggle.onValueChanged.AddListener(OnCreateArdoiseValueChanged);
            BoxButton.Button.onClick.AddListener(OnCreateBoxClick);
            DoubleBoxButton.Button.onClick.AddListener(OnCreateDoubleBoxClick);
            CentiBoxToggle.Toggle.onValueChanged.AddListener(OnCreateCentiBoxValueChanged);
            GhostVerticalButton.Button.onClick.AddListener(OnCreateGhostVerticalClick);
            TeacherBlackBoardButton.Button.onClick.AddListener(OnCreateTeacherBlackBoardClick);
            trashes = FindObjectsOfType<Trash>();
            foreach (var trash in trashes)
            {
                trash.m_EvtDestroyAll.AddListener(OnAllDestroyed);
                trash.m_EvtDestroyGo.AddListener(OnOneDestroyed);
                // Example: trashes at y = -3 and y = 1 give trashY = 1, so most spawns appear at y
                // = 3.
                trashY = Mathf.Max(trashY, trash.transform.position.y);
            }
        }

        /// <summary>
        /// The null-conditional calls cover views that Unity may already have destroyed during
        /// scene teardown.
        /// </summary>
        private void OnDestroy()
        {
            ScannerButton?.Button?.onClick.RemoveListener(OnCreateScannerClick);
            CacheButton?.Button?.onClick.RemoveListener(OnCreateCacheClick);
            ArdoiseToggle?.Toggle?.onValueChanged.RemoveListener(OnCreateArdoiseValueChanged);
            BoxButton?.Button?.onClick.RemoveListener(OnCreateBoxClick);
            DoubleBoxButton?.Button?.onClick.RemoveListener(OnCreateDoubleBoxClick);
            CentiBoxToggle?.Toggle?.onValueChanged.RemoveListener(OnCreateCentiBoxValueChanged);
            GhostVerticalButton?.Button?.onClick.RemoveListener(OnCreateGhostVerticalClick);
            TeacherBlackBoardButton?.Button?.onClick.RemoveListener(OnCreateTeacherBlackBoardClick);

            foreach (var trash in trashes)
            {
                trash?.m_EvtDestroyAll.RemoveListener(OnAllDestroyed);
                trash?.m_EvtDestroyGo.RemoveListener(OnOneDestroyed);
            }
            Debug.Log($"Remaining {CreatedCount} created objects");
        }

        /// <summary>
        /// Called by a trash for each single deletion. The field is cleared before the toggle is
        /// turned off, so the resulting value-changed callback sees null and does not call Destroy
        /// on the same object again.
        /// </summary>
        private void OnOneDestroyed(GameObject go)
        {
            if (go == centiBox)
            {
                centiBox = null;
                CentiBoxToggle.Toggle.isOn = false;
            }

            if (go == ardoise)
            {
                ardoise = null;
                ArdoiseToggle.Toggle.isOn = false;
            }
        }

        public void Update()
        {
            RefreshInteraction();
        }

        /// <summary>
        /// Does work only when the count has changed since the last frame. At the limit, every
        /// button is disabled, but a toggle that is on stays interactable so the user can turn it
        /// off and delete its object. Below the limit, everything is enabled.
        /// </summary>
        private void RefreshInteraction()
        {
            int c = CreatedCount;
            if (c != createdCountCache)
            {
                bool interactable = c < createdElementsLimit;
                ScannerButton.Button.interactable = interactable;
                CacheButton.Button.interactable = interactable;
                BoxButton.Button.interactable = interactable;
                DoubleBoxButton.Button.interactable = interactable;
                GhostVerticalButton.Button.interactable = interactable;
                TeacherBlackBoardButton.Button.interactable = interactable;

                var centiToggle = CentiBoxToggle.Toggle;
                var ardoiseToggle = ArdoiseToggle.Toggle;

                if (!interactable)
                {
                    // interactable is false here, so each expression reduces to the toggle's own
                    // isOn value.
                    centiToggle.interactable = centiToggle.isOn || interactable;
                    ardoiseToggle.interactable = ardoiseToggle.isOn || interactable;
                }
                else
                {
                    centiToggle.interactable = interactable;
                    ardoiseToggle.interactable = interactable;
                }
            }

            createdCountCache = c;
        }

        
        /// <summary>
        /// Returns null without side effects when CreatedCount has reached the limit. Example: with
        /// a limit of 10 and 10 live objects, nothing is spawned. Otherwise the object is
        /// positioned, then reparented.
        /// </summary>
        private GameObject Create(GameObject prefab, Vector3 targetPosition, bool tryRegisterValuable = true, Action destroyedCallback = null)
        {
            if (CreatedCount >= createdElementsLimit)
            {
                return null;
            }
            GameObject o = instantiator.InstantiatePrefab(prefab);
            o.transform.position = targetPosition;
            // SetParent keeps the world position by default, so targetPosition still holds after
            // reparenting.
            o.transform.SetParent(container);
            created.Add(o);
            var resizableBox = o.GetComponent<ResizableBox>();
            if (resizableBox != null)
            {
                // The size is applied when the box raises OnCreated, not here.
                resizableBox.OnCreated += box =>
                {
                    box.SetSize(resizableBoxSize);
                };
            }
            OnCreate?.Invoke();
            OnCreateObject?.Invoke(o);
            var valuableBase = o.GetComponent<ValuableBase>();
            if (valuableBase != null && OnCreateValuableTool != null && tryRegisterValuable)
            {
                OnCreateValuableTool(valuableBase);
            }

            // Every trash tracks every spawned object, so any trash can delete it.
            foreach(var trash in trashes)
            {
                trash.RegisterGO(o);
            }

            return o;
        }

        private void OnCreateScannerClick()
        {
            // The spawn height is 2 above the highest trash, but never below 0. For example,
            // trashY = 1 gives y = 3, and trashY = -5 gives y = 0. The Z value sets the depth
            // layer for this tool.
            float posY = Mathf.Max(0f, trashY + 2);
            Create(scannerPrefab, new Vector3(posX, posY, -5));
            IncrementCreationX();
        }

        private void OnCreateCacheClick()
        {
            float posY = Mathf.Max(0f, trashY + 2);
            Create(cachePrefab, new Vector3(posX, posY, -8));
            IncrementCreationX();
        }

        /// <summary>
        /// Turning the toggle on spawns one slate, and turning it off destroys it. The X slot
        /// advances only when Create actually returned an object.
        /// </summary>
        private void OnCreateArdoiseValueChanged(bool value)
        {
            if (value)
            {
                float posY = Mathf.Max(0f, trashY + 2);
                Vector3 targetPosition = new Vector3(posX, posY, -6.5f);
                ardoise = Create(ardoisePrefab, targetPosition);
                if (ardoise)
                {
                    IncrementCreationX();
                }
            }
            // Destroying on false
            else if (ardoise)
            {
                Destroy(ardoise);
            }
        }

        private void OnCreateBoxClick()
        {
            // The box kinds use a lower floor of -4 and Z = 0, so a trash at y = -5 gives y = -3
            // instead of 0.
            float posY = Mathf.Max(-4f, trashY + 2);
            Create(boxPrefab, new Vector3(posX, posY, 0));
            IncrementCreationX();
        }

        public void OnCreateDoubleBoxClick()
        {
            float posY = Mathf.Max(-4f, trashY + 2);
            Create(doubleBoxPrefab, new Vector3(posX, posY, 0));
            IncrementCreationX();
        }

        public void OnCreateGhostVerticalClick()
        {
            float posY = Mathf.Max(-4f, trashY + 2);
            // Passes false so that OnCreateValuableTool is not raised for this object.
            Create(ghostVerticalPrefab, new Vector3(posX, posY, 0), false);
            IncrementCreationX();
        }
        
        private void OnCreateTeacherBlackBoardClick()
        {
            float posY = Mathf.Max(0, trashY + 2);
            Create(teacherBlackBoardPrefab, new Vector3(posX, posY, -5));
            IncrementCreationX();
        }

        /// <summary>
        /// The threshold 6.1 rather than 6 lets the slot at X = 6 be used. The next step, 8, wraps
        /// to -6.
        /// </summary>
        private void IncrementCreationX()
        {
            posX += 2;
            if (posX > 6.1f)
            {
                posX = -6;
            }
        }
        
        /// <summary>
        /// The CentiBox is instantiated directly rather than through Create. It is not positioned,
        /// no creation events fire, and it is scaled to 0.85 in X and Y. It is still added to
        /// created and registered with every trash.
        /// </summary>
        private void OnCreateCentiBoxValueChanged(bool value)
        {
            if (value)
            {
                centiBox = instantiator.InstantiatePrefab(centiBoxPrefab);
                centiBox.transform.SetParent(container);
                centiBox.transform.localScale = new Vector3(0.85f, 0.85f, 1);
                created.Add(centiBox);

                foreach (var trash in trashes)
                {
                    trash.RegisterGO(centiBox);
                }
            }
            else if (centiBox)
            {
                Destroy(centiBox);
            }
        }
        
        /// <summary>
        /// Setting isOn raises onValueChanged only when the value actually changes, which in turn
        /// spawns or destroys the CentiBox.
        /// </summary>
        public void ToggleCentiBox(bool value)
        {
            CentiBoxToggle.Toggle.isOn = value;
        }

        /// <summary>
        /// Turning the toggles off raises their value-changed handlers, which destroy any slate or
        /// CentiBox still alive.
        /// </summary>
        private void OnAllDestroyed()
        {
            CentiBoxToggle.Toggle.isOn = false;
            ArdoiseToggle.Toggle.isOn = false;
        }

        public void ShowCentiboxToggle(bool active)
        {
            CentiBoxToggle.SetVisible(active);
        }
    }
}
