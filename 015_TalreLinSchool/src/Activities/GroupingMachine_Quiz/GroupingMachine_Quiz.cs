/*
 * Runs quiz questions on the grouping machine sandbox. Answers are either built with entities on
 * platforms or typed on a keyboard. SetupQuestion sets the camera zoom, the answer mode and which
 * tools and pipes are shown, then a coroutine spawns the question's starting platforms and
 * entities. ResetQuestion rebuilds that starting state. GetAchievement makes one achievement per
 * question whose target is a GroupingMachineSandboxStatus: built straight from QuizValue for Make
 * questions, or from the solved expression otherwise. The three spawner controllers fetched in
 * StartInternal are used by both pipe setup and spawning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using TalreLin.School.Core.Achievements.Components;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Tools.EntitySystem.EntityType;
using TalreLin.School.Core.Tools.EntitySystem.Manager;
using TalreLin.School.Core.Tools.EntitySystem.ViewController;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Model;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using TalreLin.School.Core.Tools.PlaceValueCube.View;
using TalreLin.School.Core.Tools.Pipes2D;
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Core.Tools.SignGLE;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.GroupingMachine_Quiz
{
    public class GroupingMachine_Quiz : AchievementQuiz<GroupingMachineQuizConfig, GroupingMachineSandboxStatus, uint>
    {
        [Inject]
        private IEntitySpawnerControllerManager spawnerControllerManager;
        
        [SerializeField]
        private GroupingPlatformAutoModeStateViewController autoModeStateViewController = default;
        
        [SerializeField]
        private TrashController trashController = default;
        
        [SerializeField]
        private Trash trash = default;
        
        [SerializeField]
        private GroupingPlatformSlicer groupingPlatformSlicer = default;
        
        [SerializeField]
        private NumsSlicer numsSlicer = default;
        
        [SerializeField]
        private PlaceValueGrouperStateToggler placeValueGrouperStateToggler = default;

        [SerializeField]
        private GroupingPlatformManager groupingPlatformManager = default;
        
        [SerializeField]
        private GroupingPlatformScaleController scaleController = default;

        [SerializeField]
        private EntityType valuableNoomType = default;
        
        [SerializeField]
        private EntityType valuableAppleType = default;

        /// <summary>
        /// The three controllers stay null until StartInternal fetches them. ConfigurePipeCoroutine
        /// checks only the place-value one before using all three.
        /// </summary>
        private IEntitySpawnerController<PlaceValueCube> placeValueSpawnerController = null;
        
        private IEntitySpawnerController<ValuableBase> noomsSpawnerController = null;
        
        private IEntitySpawnerController<ValuableBase> appleSpawnerController = null;

        /// <summary>
        /// Calls base.StartInternal first. Nooms and apples share the ValuableBase type, so their
        /// controllers are told apart by the serialized EntityType.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            
            placeValueSpawnerController =
                spawnerControllerManager.GetCurrentController<PlaceValueCube>();
            noomsSpawnerController =
                spawnerControllerManager.GetCurrentController<ValuableBase>(valuableNoomType);
            appleSpawnerController =
                spawnerControllerManager.GetCurrentController<ValuableBase>(valuableAppleType);
        }

        /// <summary>
        /// Unity carries out Destroy at the end of the frame, so waiting for the frame end keeps
        /// old entities and platforms from existing next to the new ones.
        /// </summary>
        private IEnumerator CreateInitialPlatformsAndEntities()
        {
            DestroyAllEntitiesAndPlatforms();
            yield return new WaitForEndOfFrame();
            
            SpawnInitialQuestionState();
        }
        
        private void SpawnInitialQuestionState()
        {
            // Built from the same data as GetQuestionInitialState. Only the first machine is
            // turned into platforms.
            var newInitialMachineState = new GroupingMachineSandboxStatus(question.MachineContent, question.ArenaContent);

            if (newInitialMachineState.Machines.Count > 0)
            {
                var platformAmount = newInitialMachineState.Machines[0].platformValues.Count;

                var basePlatform = groupingPlatformManager.SpawnPlatform();
                
                scaleController.ScalePlatform(basePlatform);

                // One base platform is spawned and scaled, then platformAmount-1 more are attached
                // to it. For example, platformValues [3,5] give the base plus one attached
                // platform, with 3 entities spawned on the first and 5 on the second.
                for (var i = 1; i < platformAmount; i++)
                {
                    var platform = groupingPlatformManager.SpawnPlatform();
                    basePlatform.RootAttachSinglePlatform(platform);
                }
                
                scaleController.SetInitialPlatformPosition(basePlatform, platformAmount);

                for (var i = 0; i < platformAmount; i++)
                {
                    // AttachedPlatforms is read with the same index as platformValues, so it must
                    // hold at least platformAmount entries once attaching is done.
                    SpawnInitialEntitiesForPlatform(basePlatform.AttachedPlatforms[i], 
                        newInitialMachineState.Machines[0].platformValues[i],
                    question.Representation);
                }
                
                switch (question.QuestionType)
                {
                    case QuizQuestionType.EquivalentExpression:
                        basePlatform.Model.EnableBlindsToggle = false;
                        basePlatform.Model.RootSetValueVisibilityAllPlatforms(false);
                        basePlatform.Model.RootSetTotalValueVisibilityAllPlatforms(false);
                        
                        basePlatform.RootHideRightmostAddButtons();
                        break;

                    default:
                        break;
                }
                
                // Desabilitación de lógica de blinds para HMX.
                if (question.QuestionType == QuizQuestionType.HowMuchExpression)
                {
                    // Hides the values as for EquivalentExpression, but keeps the rightmost add
                    // buttons.
                    basePlatform.Model.EnableBlindsToggle = false;
                    basePlatform.Model.RootSetValueVisibilityAllPlatforms(false);
                    basePlatform.Model.RootSetTotalValueVisibilityAllPlatforms(false);
                }
            }
            
            if (newInitialMachineState.FreeEntitiesTotalValue > 0)
            {
                // Free arena entities spawn around (0, 3, 1), spread by the grid offsets.
                SpawnInitialEntities(newInitialMachineState.FreeEntitiesTotalValue, Vector3.forward + (Vector3.up * 3), question.Representation);
            }
        }

        private void DestroyAllEntitiesAndPlatforms()
        {
            trashController.DestroyAllEntities();
            trashController.DestroyAllPlatforms();
        }

        protected override void SetupQuestion(GroupingMachineQuizConfig question)
        {
            // The last argument is true when ZoomParameters is empty, which is the config default.
            scaleController.Initialize(question.ZoomLevel, question.ZoomParameters, string.IsNullOrEmpty(question.ZoomParameters));
            scaleController.ConfigureCamera();
            // Setup answer mode.
            if (question.QuestionType == QuizQuestionType.Make)
            {
                // AnswerMode is written into the question before base.SetupQuestion, so the base
                // setup sees the chosen mode. Only Make uses manipulatives. Other types use the
                // keyboard, with the tools still on for HowMuchExpression.
                question.AnswerMode = GroupingMachine_Quiz.AnswerMode.Manipulative.ToString();
                ToggleEntityManipulationTools(true);
            }
            else
            {
                question.AnswerMode = GroupingMachine_Quiz.AnswerMode.Keyboard.ToString();
                ToggleEntityManipulationTools(question.QuestionType == QuizQuestionType.HowMuchExpression);
            }
            
            placeValueGrouperStateToggler
                .gameObject.SetActive(question.Representation == Representation.PlaceValueCubes);
            autoModeStateViewController.Init(question.AutoMode);
            
            base.SetupQuestion(question);

            // Pipes and initial entities are set up in a coroutine after base setup, not directly
            // here.
            StartCoroutine(ConfigurePipeCoroutine());
        }
        
        private IEnumerator ConfigurePipeCoroutine()
        {
            // If the controller is still null, this waits one 0.1 s delay and then continues
            // without checking again.
            if (placeValueSpawnerController == null)
            {
                yield return new WaitForSeconds(0.1f);
            }
            
            ConfigureVisiblePipes();
            StartCoroutine(CreateInitialPlatformsAndEntities());
        }
        
        private void ConfigureVisiblePipes()
        {
            // Pipes show only for Make and HowMuchExpression, and only for the question's
            // representation. For nooms and apples only the first pipe button is switched.
            var isVisible = question.QuestionType == QuizQuestionType.Make || question.QuestionType == QuizQuestionType.HowMuchExpression;
            
            noomsSpawnerController.PipeButtons[0].SetActive(isVisible && question.Representation == Representation.Nooms);
            
            appleSpawnerController.PipeButtons[0].SetActive(isVisible && question.Representation == Representation.Apples);

            foreach (var pipeButton in placeValueSpawnerController.PipeButtons)
            {
                // MaxPlaceCube 0 shows every place-value pipe, and a negative value hides them
                // all. Otherwise a button shows when its Place is below GetLog10(MaxPlaceCube)+1.
                // For example, if GetLog10(100) returns 2, places below 3 stay visible.
                var isPipeButtonVisible = isVisible && question.Representation == Representation.PlaceValueCubes
                    && (question.MaxPlaceCube == 0 || (question.MaxPlaceCube > 0
                                                         && pipeButton.Place < PlaceValueUtility.GetLog10(question.MaxPlaceCube) + 1));
                pipeButton.SetActive(isPipeButtonVisible);
            }
        }

        private void ToggleEntityManipulationTools(bool enabled)
        {
            trash.gameObject.SetActive(enabled);
            groupingPlatformSlicer.enabled = enabled;
            numsSlicer.enabled = enabled;
        }

        /// <summary>
        /// Callers pass indexes starting at 1. Odd indexes go left and even ones go right, moving
        /// outward, and every 10 indexes start a new row 1.5 higher. Traced: 1 gives x=-0.85, 2
        /// gives x=0.85, 3 gives x=-2.55, 4 gives x=2.55, and 11 gives x=-0.85, y=1.5.
        /// </summary>
        private Vector3 GetGridFormationSpawnOffsetForIndex(int index)
        {
            Vector3 offset = Vector3.zero;
            if (index % 2 == 0)
            {
                offset.x += ((index - 1) % 10) * 0.85f;
            }
            else
            {
                offset.x -= (index % 10) * 0.85f;
            }
            offset.y += Mathf.Floor((index - 1) / 10.0f) * 1.5f;
            return offset;
        }

        /// <summary>
        /// Nooms come as a single spawned object carrying the whole amount. Apples are spawned one
        /// per unit. Place-value cubes are spawned placeValue.value times for each place of the
        /// decomposed amount. formationIndex is shared across all places, so every cube lands in
        /// one grid. Other representations return an empty list.
        /// </summary>
        private List<GameObject> SpawnInitialEntities(int amount, Vector3 spawnPosition,
            Representation representation)
        {
            List<GameObject> initialEntities = new List<GameObject>();
            var formationIndex = 0;
            switch (representation)
            {
                case Representation.Nooms:
                    var valuableBase = noomsSpawnerController.SpawnAtPos(spawnPosition, amount);
                    initialEntities.Add(valuableBase.gameObject);
                    break;
                case Representation.Apples:
                    for (var i = 0; i < amount; i++)
                    {
                        formationIndex++;
                        var apple = appleSpawnerController.SpawnAtPos(spawnPosition + GetGridFormationSpawnOffsetForIndex(formationIndex), 1);
                        initialEntities.Add(apple.gameObject);
                    }
                    break;
                case Representation.PlaceValueCubes:
                    var placeValueNumber = new PlaceValueNumber(amount);
                    foreach (var placeValue in placeValueNumber.PlaceValues)
                    {
                        for (int i = 0; i < placeValue.value; i++)
                        {
                            formationIndex++;
                            var cube = placeValueSpawnerController.SpawnAtPos(spawnPosition + GetGridFormationSpawnOffsetForIndex(formationIndex), placeValue.place);
                            initialEntities.Add(cube.gameObject);
                        }
                    }
                    break;
            }

            return initialEntities;
        }
        
        private void SpawnInitialEntitiesForPlatform(GroupingPlatform platform, int amount, Representation representation)
        {
            // Entities spawn one unit above the platform's lower hover limit. Each spawned object
            // needs a GroupableEntity component for the AddToPlatform call.
            var entities = SpawnInitialEntities(amount, 
                platform.HoverLowerLimit.position + Vector3.up, representation);

            foreach (var entity in entities)
            {
                entity.GetComponent<GroupableEntity>().AddToPlatform(platform);
            }
        }

        protected override void ExtractQuestionTexts(GroupingMachineQuizConfig question, AnswerMode mode,
            VALROVIA.Achievements.IAchievement questionAchievement, out string title, out string content)
        {
            title = string.Empty;
            content = string.Empty;
            
            // The answer mode is ignored; the texts always come from the achievement.
            ExtractQuestionTextsFromAchievement(question, questionAchievement, out title, out content);
        }

        protected override void ExtractQuestionTextsFromAchievement(GroupingMachineQuizConfig question,
            VALROVIA.Achievements.IAchievement questionAchievement, out string title, out string content)
        {
            // HowMuchExpression questions have no title and show the achievement description as
            // their content.
            if (question.QuestionType == QuizQuestionType.HowMuchExpression)
            {
                title = string.Empty;
                content = questionAchievement.Description;
                return;
            }
            
            base.ExtractQuestionTextsFromAchievement(question, questionAchievement, out title, out content);
        }

        protected override VALROVIA.Achievements.IAchievement GetAchievement(GroupingMachineQuizConfig question)
        {
            // A new achievement is created for each question, named with QuestionIndex so each
            // name differs.
            var achievement = new VALROVIA.Achievements.Achievement
            {
                name = "QuizGroupingSandboxAchievement_" + QuestionIndex,
                ThumbnailType = AchievementThumbnailType.Text,
                DontUnload = true
            };
            
            var behaviour = achievement.AddComponent<AchievementGroupingMachine>();
            behaviour.EquivalenceMode = 0;
            behaviour.Expression = question.QuizValue;
            behaviour.QuestionType = question.QuestionType;
            if (behaviour.QuestionType == QuizQuestionType.Make)
            {
                // Make questions use QuizValue directly as the target machine description, and
                // correctValue is not set here.
                behaviour.Target = new GroupingMachineSandboxStatus(question.QuizValue);
            }
            else
            {
                // ":" is turned into "/" before solving, and the result is floored. For example,
                // if "12:4" solves to 3, both the target and correctValue become 3.
                var solvedEquation =
                    Mathf.FloorToInt(EquationQuizUtility.SolveEquation(question.QuizValue.Replace(":", "/")));
                behaviour.Target = new GroupingMachineSandboxStatus(solvedEquation);
                correctValue = (uint) solvedEquation;
            }

            return achievement;
        }

        protected override void SetupQuestionContextView(AnswerMode mode)
        {
            var isKeyboardMode = mode == AnswerMode.Keyboard;
            // The reset button is shown only when answering with manipulatives.
            QuizTextBox.EnableResetButton(!isKeyboardMode);
        }

        protected override GroupingMachineSandboxStatus GetManipulativeStateFromInput(uint value)
        {
            // A typed answer becomes a status holding that single value, cast from uint to int.
            return new GroupingMachineSandboxStatus((int)value);
        }

        protected override GroupingMachineSandboxStatus GetQuestionInitialState(GroupingMachineQuizConfig question)
        {
            return new GroupingMachineSandboxStatus(question.MachineContent, question.ArenaContent);
        }

        protected override void ResetQuestion()
        {
            base.ResetQuestion();
            // Rebuilds the platforms and entities from the question after the base reset.
            StartCoroutine(CreateInitialPlatformsAndEntities());
        }
    }

    public class GroupingMachineQuizConfig : AchievementQuiz<GroupingMachineQuizConfig, GroupingMachineSandboxStatus, uint>.Question
    {
        public Representation Representation { get; set; }
        public string MachineContent { get; set; }
        public int ArenaContent { get; set; }
        public string QuizValue { get; set; }
        public bool AutoMode { get; set; }
        public bool ManipulativeOnError { get; set; }
        public QuizQuestionType QuestionType { get; set; }
        public int ZoomLevel { get; set; }
        public int MaxPlaceCube { get; set; }
        public string ZoomParameters { get; set; }

        /// <summary>
        /// ArenaContent -1 and MaxPlaceCube 1000 are the defaults. An empty ZoomParameters makes
        /// SetupQuestion pass true to the scale controller.
        /// </summary>
        public GroupingMachineQuizConfig()
        {
            Back = 1;
            MachineContent = "";
            ArenaContent = -1;
            ZoomLevel = 1;
            QuizValue = "";
            AutoMode = false;
            ManipulativeOnError = false;
            MaxPlaceCube = 1000;
            ZoomParameters = String.Empty;
        }
    }
}
