/*
 * Sets up the grouping-machine sandbox from a GroupingMachineSandboxConfig. StartInternal looks up
 * three spawner controllers: place-value cubes, noom valuables and apple valuables. ComputeConfig
 * then limits the control panel input, scales the camera and the first platform, and starts a
 * coroutine. That coroutine switches the pipe buttons and the auto-mode toggle to match the
 * config. It reads the controllers stored by StartInternal, so those must be set by the time its
 * loops run. GroupingMachineSandboxConfig holds the activity's options and their defaults.
 */
namespace TalreLin.School.Activities.GroupingMachine_Sandbox
{
    using System.Collections;
    using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers;
    using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
    using TalreLin.School.Core.Activities;
    using TalreLin.School.Core.Activities.Sandbox;
    using TalreLin.School.Core.Menus.ControlPanel;
    using TalreLin.School.Core.Tools.EntitySystem;
    using TalreLin.School.Core.Tools.EntitySystem.EntityType;
    using TalreLin.School.Core.Tools.EntitySystem.Manager;
    using TalreLin.School.Core.Tools.EntitySystem.ViewController;
    using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
    using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
    using TalreLin.School.Core.Tools.Pipes2D;
    using TalreLin.School.Core.Valuables.Scripts;
    using TalreLin.Views;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Events;
    using global::Zenject;

    public class GroupingMachine_Sandbox : ActivitySandboxController<GroupingMachineSandboxConfig>
    {
        [Inject] private ControlPanelManager controlPanel;
        [Inject] private IEntitySpawnerControllerManager spawnerControllerManager;

        [SerializeField] private Camera[] allCameras;
        [SerializeField] private GroupingPlatformAutoModeStateViewController autoModeStateViewController;
        [SerializeField] private GroupingPlatform initialPlatform;
        [SerializeField] private GroupingPlatformScaleController scaleController;
        [SerializeField] private EntityType valuableNoomType;
        [SerializeField] private EntityType valuableAppleType;

        private IEntitySpawnerController<PlaceValueCube> placeValueSpawnerController;
        private IEntitySpawnerController<ValuableBase> noomsSpawnerController;
        private IEntitySpawnerController<ValuableBase> appleSpawnerController;

        protected override void StartInternal()
        {
            base.StartInternal();
            // Place-value cubes are fetched with a null entity type, while the two valuable
            // controllers are told apart by the noom and apple EntityType assets set in the
            // inspector.
            placeValueSpawnerController = spawnerControllerManager.GetCurrentController<PlaceValueCube>(null);
            noomsSpawnerController = spawnerControllerManager.GetCurrentController<ValuableBase>(valuableNoomType);
            appleSpawnerController = spawnerControllerManager.GetCurrentController<ValuableBase>(valuableAppleType);
        }

        public override void ComputeConfig(GroupingMachineSandboxConfig config)
        {
            base.ComputeConfig(config);
            ControlPanelInputController controlPanelInputController = controlPanel.GetComponent<ControlPanelInputController>();
            // Caps control panel input at 9999, the largest four-digit number.
            controlPanelInputController.SetMaxValue(9999);
            controlPanelInputController.SetInputToolStartStyle(ControlPanelInputPipeController.Style.Pipe);
            // The last argument is true when ZoomParameters is null or empty, as with the default,
            // so the scale controller knows whether custom parameters were given.
            scaleController.Initialize(config.ZoomLevel, config.ZoomParameters, string.IsNullOrEmpty(config.ZoomParameters));
            scaleController.ConfigureCamera();
            scaleController.ScalePlatform(initialPlatform);
            scaleController.SetInitialPlatformPosition(initialPlatform, 1);
            // Pipe setup runs as a coroutine so it can wait briefly for the spawner controllers
            // instead of running inside ComputeConfig.
            StartCoroutine(ConfigurePipeCoroutine(config)); 
        }

        private IEnumerator ConfigurePipeCoroutine(GroupingMachineSandboxConfig _conf)
        {
            // Waits one 0.1 second delay when the place-value controller is not yet set; the check
            // is not repeated after the wait.
            if (placeValueSpawnerController == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            foreach (IPipeButton pipeButton in noomsSpawnerController.PipeButtons)
            {
                pipeButton.SetActive(_conf.PipeNooms);
            }

            foreach (IPipeButton pipeButton in appleSpawnerController.PipeButtons)
            {
                pipeButton.SetActive(_conf.PipeApples);
            }

            autoModeStateViewController.Init(_conf.DefaultAuto);

            // With a positive MaxPlaceCube the limit is PlaceValueUtility.GetLog10 of it,
            // otherwise -1; a button stays active only when its Place is no higher, so with -1
            // every button with Place zero or more is switched off.
            int maxPlaceValues = _conf.MaxPlaceCube > 0 ? PlaceValueUtility.GetLog10(_conf.MaxPlaceCube) : -1;
            foreach (IPipeButton placeValuePipeButton in placeValueSpawnerController.PipeButtons)
            {
                placeValuePipeButton.SetActive(placeValuePipeButton.Place <= maxPlaceValues);
            }
        }
    }

    public class GroupingMachineSandboxConfig : ActivitySandboxConfig
    {
        public bool DefaultAuto { get; set; }
        public bool PipeNooms { get; set; }
        public bool PipeApples { get; set; }
        public int MaxPlaceCube { get; set; }
        public int ZoomLevel { get; set; }
        public string ZoomParameters { get; set; }

        /// <summary>
        /// Defaults turn on the eraser, control tool, input mode, both valuable pipes and
        /// MaxPlaceCube 10, turn help and auto mode off, and leave no zoom parameters, so
        /// ComputeConfig passes true as the empty-parameters flag.
        /// </summary>
        public GroupingMachineSandboxConfig()
        {
            Eraser = true;
            ControlTool = true;
            ControlInputMode = true;
            ControlHelp = false;
            DefaultAuto = false;
            PipeNooms = true;
            PipeApples = true;
            MaxPlaceCube = 10;
            ZoomLevel = 1;
            ZoomParameters = string.Empty;
        }
    }
}
