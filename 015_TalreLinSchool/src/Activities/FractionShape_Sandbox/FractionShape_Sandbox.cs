/*
 * Sets up a fraction-shape sandbox activity. Its config carries a flag that shows the fraction
 * controller spawner and a '|'-separated list of circle config names. Awake registers the input
 * handlers with the input system and listens for parts cut by the scissor handler. ComputeConfig
 * then builds one spawner button per circle config it can load. Each spawned object, cut circle
 * part and merged circle is registered with the trash.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Tools.Poubelle;
using Zenject;
using System.Linq;
using TalreLin.School.Activities.FractionShape_Sandbox.InputTools;
using TalreLin.School.Activities.FractionShape_Sandbox.SpawnerToolBar;
using VALROVIA.FractionTool;
using VALROVIA.FractionTool.Circle;
using VALROVIA.InputEventSystem;

namespace TalreLin.School.Activities.FractionShape_Sandbox
{
    public class FractionShapeSandboxConfig : ActivitySandboxConfig
    {
        public bool FractionController
        {
            get; set;
        }

        /// <summary>
        /// Resource names separated by '|'; for example "A|B" loads FractionSandbox/A and
        /// FractionSandbox/B.
        /// </summary>
        public string CircleConfigs
        {
            get; set;
        }

        public FractionShapeSandboxConfig()
        {
            // This activity turns the help control off unless the config sets it otherwise.
            ControlHelp = false;
        }
    }

    public class FractionShape_Sandbox : ActivitySandboxController<FractionShapeSandboxConfig>
    {
        [Inject] DiContainer factory;
        [Inject] IInputEventSystem inputEventHandlerManager;
        [SerializeField] List<InputEventControllerMono> inputEventHandlers = new List<InputEventControllerMono>();
        [SerializeField] Trash trash;
        [SerializeField] InputEventControllerScissor inputHandlerCircleScissor;

        [SerializeField] SpawnerCircleButton spawnerPrefab;
        [SerializeField] List<SpawnerButton> spawners = new List<SpawnerButton>();
        [SerializeField] GameObject spawnerRoot;
        [SerializeField] GameObject fractionControllerSpawner;
        /// <summary>
        /// Prefix joined to each config name to form the Resources path.
        /// </summary>
        string circleConfigPath = "FractionSandbox/";

        protected override void Awake()
        {
            base.Awake();
            inputHandlerCircleScissor.onCirclePartsCreated += RegisterCirclePart;
            // Each inspector-assigned handler is handed to the injected input system before any
            // config is applied.
            inputEventHandlers.ForEach(x => inputEventHandlerManager.SelectInputHandler(x));

        }

        public override void ComputeConfig(FractionShapeSandboxConfig config)
        {
            base.ComputeConfig(config);

            fractionControllerSpawner.SetActive(config.FractionController);

            // CircleConfigs must be non-null here. RemoveEmptyEntries drops empty names, so
            // "A||B|" yields two names.
            List<string> circleConfigNames = config.CircleConfigs.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            for(int i = 0; i < circleConfigNames.Count; i++)
            {
                CircleFractionConfig circleConfig = Resources.Load<CircleFractionConfig>(circleConfigPath + circleConfigNames[i]);
                // Names with no matching asset are skipped without a spawner.
                if(circleConfig != null)
                {
                    SpawnerCircleButton spawner = factory.InstantiatePrefab(spawnerPrefab).GetComponentRecu<SpawnerCircleButton>();
                    spawner.SetConfig(circleConfig);
                    spawner.transform.SetParent(spawnerRoot.transform);
                    // Scale and local position are reset after reparenting, so each button starts
                    // at spawnerRoot's origin with unit scale.
                    spawner.transform.localScale = Vector3.one;
                    spawner.transform.localPosition = Vector3.zero;
                    spawners.Add(spawner);
                }
            }

            // Subscribes every spawner in the list: those set in the inspector and those just
            // created.
            spawners.ForEach(x => x.onSpawnGameObject += RegisterSpawnedObject);
        }

        /// <summary>
        /// Each freshly cut part goes to the trash, and a part that carries a merger also reports
        /// the circles it produces, so merged circles can be trashed too.
        /// </summary>
        void RegisterCirclePart(List<CirclePartFraction> _circleParts)
        {
            _circleParts.ForEach(x =>
            {
                trash.RegisterGO(x.gameObject);
                CirclePartFractionMerger circleMerger = x.gameObject.GetComponentRecu<CirclePartFractionMerger>();
                if(circleMerger != null)
                {
                    circleMerger.onCircleSpawned += RegisterCircleMerged;
                }
            });
        }

        void RegisterCircleMerged(CircleFractionable _circle)
        {
            RegisterSpawnedObject(_circle.gameObject);
        }

        void RegisterSpawnedObject(GameObject _go)
        {
            trash.RegisterGO(_go);
        }



    }
}
