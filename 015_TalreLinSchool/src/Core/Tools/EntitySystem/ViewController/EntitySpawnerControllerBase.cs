/*
 * Base for view controllers that spawn entities of type T when pipe buttons are clicked or given a
 * number. Each controller registers with the shared manager in Awake, so code elsewhere can find
 * it by prefab type and EntityType, and unregisters in OnDestroy. A click spawns one batch at the
 * button's value. A typed number is first clamped against the spawner's remaining capacity, and
 * the user gets a dialog when not everything fits. Spawns fly from the button into bounds sized
 * from the camera view. Failures shake the button instead of propagating.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Core.Tools.EntitySystem.EntityType;
using TalreLin.School.Core.Tools.EntitySystem.Manager;
using TalreLin.School.Core.Tools.EntitySystem.Spawner;
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using TalreLin.School.Core.Tools.Pipes2D;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace TalreLin.School.Core.Tools.EntitySystem.ViewController
{
    public abstract class EntitySpawnerControllerBase<T> : MonoBehaviour, IInteractionController,
        IEntitySpawnerController<T>, IEntitySpawnerController where T : MonoBehaviour
    {
        /// <summary>
        /// Injected before Awake, where registration with it takes place.
        /// </summary>
        [Inject] private EntitySpawnerControllerManager controllerManager;
        [Inject] protected ControlPanelInputPipeController pipeController;
        [Inject] protected IUserDialogManager userDialog;
        [InjectOptional] private ControlPanelManager controlPanelManager;
        [SerializeField] protected new Camera camera;
        [SerializeField] private EntitySpawnerBase spawner;
        /// <summary>
        /// Cast from the serialized spawner with as, so a spawner built for another entity type
        /// leaves this null.
        /// </summary>
        protected EntitySpawnerBase<T> currentSpawner;
        [SerializeField] protected T outputPrefab;
        [SerializeField] private Vector2 spawnBoundsOffset = new Vector2(0, 0);
        /// <summary>
        /// Fractions of the camera's half-width and half-height used as the extents of the spawn
        /// area.
        /// </summary>
        [SerializeField] private Vector2 spawnBoundsScreenPercentage = new Vector2(.25f, .25f);

        [FormerlySerializedAs("vaulableType")] [SerializeField]
        private EntityType.EntityType valuableType;

        public EntityType.EntityType ValuableType => valuableType;


        public event InteractionEvent OnInteractionStart;

        public event InteractionEvent OnInteractionEnd;

        protected readonly List<IPipeButton> pipeButtons = new();

        protected Bounds bounds;

        private string Ok => LegacyLocalizationManager.Get("TalreLin.Ok");

        private string PipeGlobalLimit(int max) =>
            LegacyLocalizationManager.Get("School.PlaceValue.Builder.PipeGlobalLimit", max.ToString());

        private string PipeLimitReached => LegacyLocalizationManager.Get("School.PlaceValue.Builder.PipeLimitReached");

        public Type PrefabType => typeof(T);

        public List<IPipeButton> PipeButtons => pipeButtons;

        /// <summary>
        /// Picks the message for the remaining count: 0 gives the limit-reached text, 1 the
        /// singular text, and any other number the plural text.
        /// </summary>
        private string PipeRemaining(int remaining)
        {
            switch (remaining)
            {
                case 0:
                    return PipeLimitReached;
                case 1:
                    return LegacyLocalizationManager.Get("School.PlaceValue.Builder.PipeRemainingSingular",
                        remaining.ToString());
                default:
                    return LegacyLocalizationManager.Get("School.PlaceValue.Builder.PipeRemainingPlural",
                        remaining.ToString());
            }
        }

        /// <summary>
        /// Repeated registration returns early, so the button's events are never subscribed twice.
        /// </summary>
        public void RegisterPipeButton(IPipeButton button)
        {
            if (pipeButtons.Contains(button))
                return;

            pipeButtons.Add(button);

            button.onClick += OnPipeClicked;
            button.onCreateByClick += OnCreateByClick;
            button.onCreateByInput += OnCreateByInput;
        }

        public void UnRegisterPipeButton(IPipeButton button)
        {
            if (!pipeButtons.Contains(button))
                return;

            pipeButtons.Remove(button);

            button.onClick -= OnPipeClicked;
            button.onCreateByClick -= OnCreateByClick;
            button.onCreateByInput -= OnCreateByInput;
        }

        protected virtual void Awake()
        {
            // Registers first so the manager can find this controller as soon as it exists.
            controllerManager.Register(this);

            // default settings casted as T
            currentSpawner = spawner as EntitySpawnerBase<T>;
        }

        protected virtual void OnDestroy()
        {
            controllerManager.UnRegister(this);
            foreach (var button in pipeButtons)
            {
                button.onClick -= OnPipeClicked;
                button.onCreateByClick -= OnCreateByClick;
                button.onCreateByInput -= OnCreateByInput;
            }
        }

        /// <summary>
        /// Spawns one full batch per count, each at the button's own value.
        /// </summary>
        protected virtual void SpawnMultiple(int value, IPipeButton currentBtn)
        {
            for (var i = 0; i < value; i++) SpawnFromButton(currentBtn);
        }

        /// <summary>
        /// The value of one of the spawns SpawnMultiple counts, so that the clamp is made in value.
        /// </summary>
        protected virtual int SpawnUnit(IPipeButton button) => Mathf.Max(1, button.Value);

        protected virtual void OnPipeClicked(IPipe button)
        {
            // The control panel manager is optional, so the Options panel is hidden only when one
            // is injected.
            controlPanelManager?.GetControlPanel("Options").SetVisible(false);
        }

        protected virtual void OnCreateByClick(IPipeButton button)
        {
            // The interaction events fire even when the button value makes the click a no-op.
            OnInteractionStart?.Invoke(this);
            OnInteractionEnd?.Invoke(this);

            if (button.Value <= 0) return;

            // SpawnIntoBounds throws when the cap would be exceeded. The error is logged and shown
            // as a shake.
            try
            {
                SpawnFromButton(button);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                Shake(button);
            }
        }

        protected void OnCreateByInput(IPipeButton button, int value)
        {
            if (value <= 0) return;

            var unit = SpawnUnit(button);
            // Capacity is asked in value and converted back to a count with integer division. With
            // 5 requested at unit 10 and 35 spawnable, available is 3.
            var available = currentSpawner.GetSpawnableAmount(value * unit) / unit;

            // The dialog's choice is not read: closing it spawns the clamped count whenever that
            // count is positive.
            void SpawnMax(bool choice)
            {
                if (available > 0) Spawn();
            }

            void Spawn()
            {
                // Replaces the requested count with the clamped one. On the direct path the two
                // are equal.
                value = available;
                try
                {
                    SpawnMultiple(value, button);
                }
                catch
                {
                    Shake(button);
                }
            }

            // When not everything fits, nothing spawns until the dialog answers, and the message
            // reports the cap and what remains.
            if (available < value)
            {
                Shake(button);
                userDialog.RequestChoice("", PipeGlobalLimit(spawner.CurrentSettings.max) + "\n" +
                                             PipeRemaining(available), Ok).Subscribe(SpawnMax);
            }
            else
            {
                Spawn();
            }
        }

        /// <summary>
        /// Rebuilds the shared bounds for this button before each spawn.
        /// </summary>
        protected void SetBounds(IPipeButton button)
        {
            var btnPos = button.Transform.position;
            btnPos.z = 0;

            var center = bounds.center;
            center.x = btnPos.x + spawnBoundsOffset.x;
            // The vertical centre is taken from the world origin plus the offset, not from the
            // button's height.
            center.y = 0 + spawnBoundsOffset.y;

            // With orthographic size 5, aspect 1.78 and 0.25, the extents come to about 2.2 by
            // 1.25. This assumes an orthographic camera.
            var camWidth = camera.orthographicSize * camera.aspect * spawnBoundsScreenPercentage.x;
            var camHeight = camera.orthographicSize * spawnBoundsScreenPercentage.y;

            var extents = bounds.extents;
            extents.x = camWidth;
            extents.y = camHeight;

            bounds.extents = extents;
            bounds.center = center;
        }

        protected virtual void SpawnFromButton(IPipeButton button)
        {
            SetBounds(button);
            var position = button.Transform.position;
            // The start point drops the button's z, and the button's value becomes the spawned
            // amount.
            currentSpawner.SpawnIntoBounds(outputPrefab, new Vector3(position.x, position.y), bounds, button.Value);
        }

        /// <summary>
        /// Skips the bounds animation and the cap check, placing the entity directly.
        /// </summary>
        public virtual T SpawnAtPos(Vector3 position, int amount = 1)
        {
            var spawned = currentSpawner.Spawn(outputPrefab, amount);
            spawned.transform.position = position;
            return spawned;
        }

        protected void Shake(IPipeButton button)
        {
            var pipeButtonTransform = button.Transform;
            // Existing tweens are killed first, so repeated shakes do not stack or drift the
            // button away from its place.
            pipeButtonTransform.DOKill();
            pipeButtonTransform.DOShakePosition(0.4f, 8);
        }
    }
}
