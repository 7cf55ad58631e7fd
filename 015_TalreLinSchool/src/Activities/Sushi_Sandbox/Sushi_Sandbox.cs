/*
 * Runs the free-play sushi sandbox and keeps sushiModel.SushisInScene in step with the scene. A
 * sushi joins the list when a pipe, the slasher or a drag creator spawns it, or when the slicer
 * produces it. It leaves the list when the slicer finishes with it, when it merges, or when the
 * trash destroys it, and merge subscriptions are added and removed alongside these changes.
 * ComputeConfig turns tools and machines on or off from SushiSandboxConfig, and only trashed sushi
 * raise OnSushiDestroyed.
 */
using System;
using System.Collections.Generic;
using Zenject;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Menus.ControlPanel.View;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.DragCreator;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Interactors;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Core.Tools.SushiMultiPedestal;
using TalreLin.School.Core.Tools.SushiSlasher;
using UnityEngine;

namespace TalreLin.School.Activities.Sushi_Sandbox
{
    /// <summary>
    /// ISushiDestructor is satisfied through the OnSushiDestroyed event.
    /// </summary>
    public class Sushi_Sandbox : ActivitySandboxController<SushiSandboxConfig>, ISushiDestructor
    {
        #region Variable Declaration

        [Inject]
        private MultiTouchMgr m_TchMgr;

        [SerializeField]
        private Trash trash;

        [SerializeField]
        private PipeSushi sushiPipeVertical;

        [SerializeField]
        private PipeSushi sushiPipeHorizontal;

        [SerializeField]
        private SushiSlasher sushiSlasher;

        [SerializeField]
        private SushiSlicer sushiSlicer;

        [SerializeField]
        private SushiSlasherQuotitionModeSwitcher sushiSlasherQuotitionModeSwitcher;

        [SerializeField]
        private SushiMultiPedestal sushiPedestal;

        [SerializeField]
        private GameObject rotator;

        [SerializeField]
        private SushiDragCreator sushiDragCreatorVertical;

        [SerializeField]
        private SushiDragCreator sushiDragCreatorHorizontal;

        [SerializeField]
        private GameObject sushiPipeBelt;

        /// For managing information about elements in sandbox scene
        [SerializeField]
        private SushiSandboxModel sushiModel;

        #endregion

        #region Actions

        /// <summary>
        /// Raised only from OnGameObjectTrashed, after the sushi has been removed from
        /// SushisInScene.
        /// </summary>
        public event Action<Sushi> OnSushiDestroyed;

        #endregion

        /// <summary>
        /// Subscribes the spawners, trash and slicer so that sushi can be tracked from the start.
        /// Both pipes are set to single-pipe mode.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();

            sushiPipeVertical.SetDoublePipeMode(false);
            sushiPipeVertical.OnSushiCreated += OnSushiSpawn;

            sushiPipeHorizontal.SetDoublePipeMode(false);
            sushiPipeHorizontal.OnSushiCreated += OnSushiSpawn;

            sushiSlasher.OnSushiCreated += OnSushiSpawn;
            sushiDragCreatorVertical.OnSushiCreated += OnSushiSpawn;
            sushiDragCreatorHorizontal.OnSushiCreated += OnSushiSpawn;

            // The trash reports each object it destroys. Objects reach the trash through
            // RegisterGO in OnSushiSpawn and OnSushiSlice.
            trash.m_EvtDestroyGo.AddListener(OnGameObjectTrashed);

            sushiSlicer.m_EvtSlice.AddListener(OnSushiSlice);
            sushiSlicer.m_EvtDestroy.AddListener(OnSushiSliced);
        }

        #region Management of sushi in scene

        /// <summary>
        /// Event from a sushi spawner when a Sushi is created (Works for pipes, slasher, drag creators)
        /// </summary>
        /// <param name="_sushi"></param>
        private void OnSushiSpawn(Sushi _sushi)
        {
            // Each spawned sushi is tracked and made trashable. When it has a SushiMergeable, it
            // is also watched for merges so that OnSushiMerged can drop it later.
            sushiModel.SushisInScene.Add(_sushi);
            trash.RegisterGO(_sushi.gameObject);
            SushiMergeable mergeableSushi = _sushi.GetComponent<SushiMergeable>();
            if (mergeableSushi != null)
            {
                mergeableSushi.OnSushiMerged += OnSushiMerged;
            }
        }

        /// <summary>
        /// Event from the SushiSlicer when a sushi is partitioned
        /// </summary>
        /// <param name="sushi"></param>
        private void OnSushiSlice(Sushi sushi)
        {
            // Applies the same bookkeeping as OnSushiSpawn to the sushi the slicer produces.
            SushiMergeable mergeableSushi = sushi.GetComponent<SushiMergeable>();
            if (mergeableSushi != null)
            {
                mergeableSushi.OnSushiMerged += OnSushiMerged;
            }

            sushiModel.SushisInScene.Add(sushi);
            trash.RegisterGO(sushi.gameObject);
        }

        /// <summary>
        /// Event from the SushiSlicer when a partion ended
        /// </summary>
        /// <param name="sushi"></param>
        private void OnSushiSliced(Sushi sushi)
        {
            // Undoes OnSushiSlice's tracking for the sushi the slicer is done with.
            SushiMergeable mergeableSushi = sushi.GetComponent<SushiMergeable>();
            if (mergeableSushi != null)
            {
                mergeableSushi.OnSushiMerged -= OnSushiMerged;
            }

            sushiModel.SushisInScene.Remove(sushi);
        }

        /// <summary>
        /// Event when two sushi are merged together
        /// </summary>
        /// <param name="sushi"></param>
        private void OnSushiMerged(Sushi sushi)
        {
            // The handler unsubscribes itself from the sushi it receives, so each sushi's merge is
            // handled once, and then removes that sushi from the list.
            SushiMergeable mergeableSushi = sushi.GetComponent<SushiMergeable>();
            if (mergeableSushi != null)
            {
                mergeableSushi.OnSushiMerged -= OnSushiMerged;
            }

            sushiModel.SushisInScene.Remove(sushi);
        }

        /// <summary>
        /// When any gameObject is trashed, verify if it's a sushi or not and notify listeners if it's a sushi
        /// </summary>
        /// <param name="trashedGameObject"></param>
        private void OnGameObjectTrashed(GameObject trashedGameObject)
        {
            // GetComponent checks only the trashed object itself, so a Sushi on a child object is
            // not matched. Trashed objects without a Sushi are ignored.
            Sushi trashedSushi = trashedGameObject.GetComponent<Sushi>();
            if (trashedSushi != null)
            {
                SushiMergeable mergeableSushi = trashedSushi.GetComponent<SushiMergeable>();
                if (mergeableSushi != null)
                {
                    mergeableSushi.OnSushiMerged -= OnSushiMerged;
                }
                sushiModel.SushisInScene.Remove(trashedSushi);
                OnSushiDestroyed?.Invoke(trashedSushi);
            }
        }

        #endregion

        #region Management of configuration

        public override void ComputeConfig(SushiSandboxConfig config)
        {
            base.ComputeConfig(config);

            sushiPipeHorizontal.gameObject.SetActive(config.SushiPipeHorizontal);
            sushiPipeVertical.gameObject.SetActive(config.SushiPipeVertical);
            sushiDragCreatorHorizontal.gameObject.SetActive(config.SushiDragCreatorHorizontal);
            sushiDragCreatorVertical.gameObject.SetActive(config.SushiDragCreatorVertical);
            sushiPipeBelt.gameObject.SetActive(config.BeltPipe);

            // One slasher serves both division machines. It is shown if either is enabled, and the
            // switcher is told which modes are available; with both false, the slasher is hidden.
            sushiSlasher.gameObject.SetActive(config.MachineQuotition || config.MachinePartition);
            sushiSlasherQuotitionModeSwitcher.ConfigureEnabledModes(config.MachineQuotition, config.MachinePartition);


            sushiPedestal.gameObject.SetActive(config.MachineSpot);

            rotator.SetActive(config.MachineRotator);

            // The CentiBox control panel item is hidden whenever it exists.
            var centiBoxControlItem = controlPanelManager.GetControlPanelItem<ControlPanelItemView>("CentiBox");
            if (centiBoxControlItem != null)
            {
                centiBoxControlItem.gameObject.SetActive(false);
            }
        }

        #endregion

        /// <summary>
        /// Adds nothing to the base per-frame update.
        /// </summary>
        protected override void UpdateInternal()
        {
            base.UpdateInternal();
        }

        /// <summary>
        /// Unity's overloaded null comparison also treats destroyed objects as null, so these
        /// checks skip references that are unassigned or already torn down.
        /// </summary>
        private void OnDestroy()
        {
            if (sushiPipeVertical != null)
            {
                sushiPipeVertical.OnSushiCreated -= OnSushiSpawn;
            }

            if (sushiPipeHorizontal != null)
            {
                sushiPipeHorizontal.OnSushiCreated -= OnSushiSpawn;
            }

            if (sushiSlasher != null)
            {
                sushiSlasher.OnSushiCreated -= OnSushiSpawn;
            }

            if (sushiDragCreatorVertical != null)
            {
                sushiDragCreatorVertical.OnSushiCreated -= OnSushiSpawn;
            }

            if (sushiDragCreatorHorizontal != null)
            {
                sushiDragCreatorHorizontal.OnSushiCreated -= OnSushiSpawn;
            }

            if (trash != null)
            {
                trash.m_EvtDestroyGo.RemoveListener(OnGameObjectTrashed);
            }
        }
    }
}
