/*
 * Generic base for an activity controller, typed by its progression P and config type C. Start
 * sets up the touch raycasters, then Load picks a config source, parses its CSV rows into configs,
 * and runs Initialize. Time tracking then starts from the loaded progression's time. Subclasses
 * pass config rows to Configure, which shows or hides control-panel items from the config flags,
 * the session's pedagogy range and teacher mode. On exit, GetState refreshes the name and time,
 * the progression is saved through ProgressionStatusManager, and a report is published when the
 * player is online and in a session. Every lookup and save is keyed by GetActivityName, which
 * depends on isDefaultConfig.
 */
using UnityEngine;
using System.IO;
using VALROVIA.Backend.UserBackend;
using TalreLin.School.Core.Activities.Quiz.Views;
using System.Collections.Generic;
using System;
using TalreLin.AccountServices.AppVersion;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.School.Core.Configs;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Core.Menus.ControlPanel.View;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub;
using TalreLin.School.Profiles;
using TalreLin.School.Reports;
using TalreLin.School.Utilities;
using TalreLin.School.Utilities.Touchables;
using Ralvania.Profiles;
using VALROVIA.Core;
using Zenject;

namespace TalreLin.School.Core.Activities
{
    // ACTIVITY CONTROLLER, BASE CLASS
    // - Unity's Start calls StartInternal which grabs a copy of the config file and puts progress
    // - Unity's Update calls UpdateInternal, which handles what happens every update -- Different for each type of App

    public abstract class ActivityController<P, C> : ActivityController, IStateable<P>, IConfigurable<C>
        where P : ActivityProgression, new()
        where C : ActivityConfig, new()
    {
        [Inject] private AppVersionManager appVersionManager;
        
        // ActivityPipeCode
        [InjectOptional] [SerializeField] protected P progression;
        
        [Inject] private TouchableRaycasterManager touchableRaycasterManager;
        [Inject] private IProfile profile;
        [Inject] private ProgressionStatusManager progressionManager;
        [Inject] private ActivityReportManager activityReportManager; 
        [Inject] private ConfigManager configManager;
        [Inject] private TeacherMode teacherMode;
        [Inject] private ConfigBypasser configBypasser;
        [Inject] private HubManagerInfo hubManagerInfo;
        [Inject] private PedagogyManager.Settings pedagogyManagerSettings;
        [Inject] protected PedagogyManager pedagogyManager;
        [Inject] protected StatusManager statusManager;
        [Inject] protected IInstantiator instantiator;
        
        [InjectOptional] protected ControlPanelManager controlPanelManager;

        [SerializeField] protected int m_NextStep;
        [SerializeField] protected UnityEngine.TextAsset    m_DefaultConfig;
        [SerializeField] protected UnityEngine.TextAsset    m_WIPConfig;
        [SerializeField] protected TimeTracker timeTracker;

        protected float                 timeAccumulated;
        protected bool                  isDefaultConfig;
        private bool                    showConfigName;
        private bool                    showConfigKeyIsDown;

        protected readonly char[] separators = { '/', '|', '#' };
        protected List<C> configs = new List<C>();
        protected bool trackInfo = true;
        
        /// <summary>
        /// Load must come before InitializeTimeTracking, because the time seed is read from the
        /// progression that Load installs.
        /// </summary>
        protected override void StartInternal()
        {            
            // Touch 
            touchableRaycasterManager.InitializeRaycasters( "IgnoreTouch", "Packer", "Avoidance", "Nums", "Born", "SushiMerger", "Sushi" );
            
            Load();
            
            InitializeTimeTracking();

            // Unity's layout pass runs only when there is no profile or it is a debug profile.
            // OnGUI below draws with GUI.Box, which does not need that pass.
            useGUILayout = profile == null || profile.IsDebugProfile();
        }

        protected void InitializeTimeTracking()
        {
            // A TimeTracker assigned in the scene is kept; only a missing one is added at runtime.
            if(timeTracker == null)
            {
                timeTracker = gameObject.AddComponent<TimeTracker>();
            }

            // This is the time already stored for this activity. GetState adds the tracker's
            // elapsed seconds to it, so a saved 120 s plus 30 s of play is written back as 150 s.
            timeAccumulated = progression.time;
        }

        public override IConfig GetDefaultConfig()
        {
            // Returns a fresh C carrying its constructor defaults, for example ControlTool,
            // ControlInputMode and ControlHelp true and Eraser false for ActivityConfig.
            return new C();
        }

        protected P LoadProgression()
        {
            var progression = default(P);

            string activity = GetActivityName();

            // If nothing is stored, or the stored object is not a P, the method falls back to a
            // new P. Callers therefore always get a non-null progression.
            if( progressionManager.HasProgression( activity ) )
            {
                progression = progressionManager.GetProgression( activity ) as P;
            }

            return progression ?? new P();  
        }

        /// <summary>
        /// Sources are tried in this order: the bypasser text, then the WIP asset (only when the
        /// hub scene was not started), then the named config from ConfigManager, then the
        /// serialized default. Every source except ConfigManager sets isDefaultConfig, which
        /// switches GetActivityName to the _Default name, and loads the progression again under
        /// it. When no source applies, configs is left unchanged and Initialize does not run.
        /// </summary>
        protected virtual void Load()
        {            
            // This name is taken before any branch changes isDefaultConfig. Only the ConfigManager
            // branch uses it as a lookup key; the other branches only log it or overwrite it.
            string activity = GetActivityName();

            // This runs before any branch sets isDefaultConfig, so the progression is looked up
            // under the name that matches the flag's value on entry; a branch that sets the flag
            // looks it up again under the _Default name it is saved under.
            SetState( LoadProgression() );

            if ( configBypasser.HasAConfigFile() )
            {
                isDefaultConfig = true;
                SetState( LoadProgression() );
                ConfigFromString( configBypasser.GetConfigTxt() );
                Debug.Log("===> Using LDAuto config file!!");
                Debug.Log("===> " + activityName + " -> LDAuto config File");
                activity = activityName + "_LDAuto";        // HARDCODED

                // The bypass text is cleared once it has been used, so a later Load falls through
                // to the other sources.
                configBypasser.ResetConfig();
            }
            else if( !hubManagerInfo.m_SceneHubHasBeenStarted && m_WIPConfig != null )
            {
                isDefaultConfig = true;
                SetState( LoadProgression() );
                ConfigFromString( m_WIPConfig.text );
                Debug.Log("===> Using WIP config file!!");
                Debug.Log("===> " + activityName + " -> Load WIP config File");
                activity = activityName + "_WIP";        // HARDCODED
            }
            else if( configManager.IsPresent( activity ) )
            {
                // IsPresent only checks the name list. LoadConfig throws InvalidOperationException
                // if the listed asset cannot be found.
                ConfigFromString( configManager.LoadConfig( activity ) );
                Debug.Log("===> " + activityName + " -> Load File: " + activity);
            }
            else if(m_DefaultConfig != null)
            {
                isDefaultConfig = true;
                SetState( LoadProgression() );

                ConfigFromString( m_DefaultConfig.text );

                // activity still holds the name from the start of Load. It ends in "Default" when
                // GetActivityName already gave the _Default name, for example when not in an
                // activity. Otherwise a listed name was expected, and its absence is logged as an
                // error.
                if( activity.EndsWith("Default") )
                {
                    Debug.Log("===> " + activityName + " -> Load File: " + activity);
                }
                else
                {
                    Debug.LogError("===> " + activityName + " -> Load File: " + activity + " NOT FOUND.  Load Default");
                    Debug.Log("===> " + activityName + " -> Load File: " + activity + " NOT FOUND.  Load Default");
                }
                activity = activityName + "_Default";        // HARDCODED
            }

            Debug.Log( "===> Initializing activity. AppName: " + activityName + ", Config: " + activity );
        }

        protected virtual void Initialize() {}

        /// <summary>
        /// Every source goes through here, so each successful branch of Load replaces configs
        /// wholesale and then calls Initialize.
        /// </summary>
        protected virtual void ConfigFromString( string configString ) {

            string cleanString = AppUtils.CleanCSVFile(configString);

            // Parse config
            configs    = AppUtils.CSVToConfig<C>(cleanString);
            Initialize();
        }

        /// <summary>
        /// This writes into the config object it is given: ControlInputMode and ControlHelp may be
        /// switched off here. The caller's instance keeps those overrides. Nothing happens when no
        /// ControlPanelManager was injected.
        /// </summary>
        public virtual void ComputeConfig(C config)
        {
            if( controlPanelManager != null )
            {
                // ToolsPanel
                controlPanelManager.GetControlPanel( "Tools" ).gameObject.SetActive( config.ControlTool );

                // Input mode is forced off when the scene has no ControlPanelInputPipeController.
                if ( FindObjectOfType <ControlPanelInputPipeController>() == null )
                {
                    config.ControlInputMode = false;
                }

                int maxValue = 0;

                // In a session, the range comes from the launched chapter's pedagogy. A max of 10
                // hides input mode and the CentiBox item, while a max of 20 leaves the config flag
                // as it was.
                if(statusManager.Status.InSession && pedagogyManager != null)
                {
                    maxValue = pedagogyManager.GetPedagogyForChapter( statusManager.Status.LaunchedSession.Theme.Chapter.GetHumanIndex() ).max;

                    if( maxValue <= 10)
                    {
                        config.ControlInputMode = false;
                        var controlPanelItem = controlPanelManager.GetControlPanelItem<ControlPanelItemView>("CentiBox");
                        if(controlPanelItem != null)
                        {
                            controlPanelItem.gameObject.SetActive(false);
                        }
                    }

                    controlPanelManager.GetComponent<ControlPanelInputController>().SetMaxValue( maxValue );

                    // The input tool starts in the pipeDefaultTool style only when the range is
                    // above pipeStartInputToolThreshold.
                    if (maxValue > pedagogyManagerSettings.pipeStartInputToolThreshold)
                    {
                        controlPanelManager.GetComponent<ControlPanelInputController>().SetInputToolStartStyle(pedagogyManagerSettings.pipeDefaultTool);
                    }

                }

                // Outside a session, the range covers all years, and a max of 0 or below falls
                // back to 100. If pedagogyManager is null, neither branch runs and no max value is
                // set.
                if(!statusManager.Status.InSession && pedagogyManager != null){

                    maxValue = pedagogyManager.GetMaxNumberForAllYear();

                    if(maxValue <= 0)
                    {
                        maxValue = 100;
                    }

                    controlPanelManager.GetComponent<ControlPanelInputController>().SetMaxValue( maxValue );

                    if(pedagogyManagerSettings.startWithInputToolWrite)
                    {    
                        controlPanelManager.GetComponent<ControlPanelInputController>().SetInputToolStartStyle(pedagogyManagerSettings.pipeDefaultTool);
                    }
                }

                // Help is shown only in teacher mode, whatever the config says.
                if(!teacherMode.Active)
                {
                    config.ControlHelp = false;
                }

                // Free play mode settings
                controlPanelManager.GetControlPanelItem<ControlPanelToggleGroupItemView>( "Input" ).SetVisible( config.ControlInputMode );
                controlPanelManager.GetControlPanelItem<ControlPanelItemView>( "Rubber" ).SetVisible( config.Eraser );

                // Help menu settings
                controlPanelManager.GetControlPanelItem<ControlPanelItemView>( "Help" ).SetVisible( config.ControlHelp );
                controlPanelManager.GetControlPanelItem<ControlPanelItemView>( "HelpTools" ).SetVisible( config.ControlHelp );
                // The Options panel stays visible if either help or input mode survives the
                // overrides above.
                controlPanelManager.GetControlPanel( "Options" ).gameObject.SetActive( config.ControlHelp || config.ControlInputMode );
            }
        }

        public virtual void NextConf()  {}
        public virtual void PrecConf() {}

        /// <summary>
        /// GetState refreshes the name and time before the object is handed over, so the saved
        /// record includes the current session's elapsed time.
        /// </summary>
        protected virtual void SaveProgression()  {
            SaveProgression( GetState() );
        }
        
        protected virtual void SaveProgression(P progression) {
            progressionManager.SetProgression( progression );
            progressionManager.Save();
        }
        
        protected virtual void ReportProgression(P progression) {
            
            // Reporting only happens under the conditions in Reportable; otherwise nothing is
            // built or published.
            if (!Reportable)
                return;

            StatusInfo status = statusManager.Status;

            var majorVersion = appVersionManager.CurrentVersion.Value.Major;
            
            // The time is rounded up to whole seconds, so 12.2 s is reported as 13.
            var activityReport = new ActivityReport(profile.Id, activityName, status.CurrentActivity.ConfigurationName, status.LaunchedSession.Name, majorVersion, true, Mathf.CeilToInt(progression.time),
                DateTime.Now, progression.stars, BuildEnv.instance.GetBuildVersion());

            // Subclasses add their own data to the report here, before it is published.
            InformReport( ref activityReport, progression );

            activityReportManager.Publish(activityReport);
        }

        /// <summary>
        /// Requires an online profile and a status that is both in an activity and in a session.
        /// The null checks come first, so a missing status yields false instead of throwing.
        /// </summary>
        private bool Reportable =>
            profile != null && profile.IsOnline() && statusManager?.Status != null && statusManager.Status.InActivity && statusManager.Status.InSession && true;

        // Activities that only have a one unique progression type should override this (Like the Precision Activities)
        protected virtual void InformReport( ref ActivityReport activityReport, P state )
        {
        }

        /// <summary>
        /// With activityName "Noom": a null status gives "Noom"; in an activity with a non-default
        /// config it gives the current activity's fully qualified name; every other case gives
        /// "Noom_Default".
        /// </summary>
        protected string GetActivityName() {
            string activity = activityName;

            if(statusManager?.Status == null)
                return activity;

            if( statusManager.Status.InActivity && !isDefaultConfig ) {
                return statusManager.Status.CurrentActivity.FullyQualifiedName();
            }
            
            return activityName + "_Default";
        }

        protected override void OnExitGameApp()
        {
            base.OnExitGameApp(); 

            // GetState returns the held progression object, so savedProgression is the same
            // instance that SaveProgression refreshes and writes.
            var savedProgression = GetState();
            SaveProgression();

            ReportProgression( savedProgression );
            
            Debug.Log("===> exiting activity");
        }

        protected virtual void TrackError()
        {
        }
        
        // IConfigurable implementation
        public virtual void Configure(C config)
        {
            ComputeConfig(config);
        }
        
        public void SetState(P progression)
        {
            this.progression = progression;
        }
        
        /// <summary>
        /// Updates the held progression in place and returns that same object. time is the time
        /// loaded at start plus the tracker's elapsed seconds.
        /// </summary>
        public virtual P GetState()
        {
            progression.name = GetActivityName();
            progression.time = ( timeAccumulated + (float)timeTracker.Elapsed.TotalSeconds );
            return progression;
        }

        protected override void UpdateInternal()
        {
            base.UpdateInternal();

            // This toggles once per key press: showConfigKeyIsDown blocks further toggles while N
            // is held and clears when it is released.
            if( Input.GetKey(KeyCode.N) )
            {
                if(!showConfigKeyIsDown)
                {
                    showConfigName = !showConfigName;
                }
                showConfigKeyIsDown = true;
            }
            else
            {
                showConfigKeyIsDown = false;
            }
        }

        private void OnGUI()
        {
            // The label is drawn when toggled on with N, and always for a debug profile.
            if( !showConfigName && ( profile == null || !profile.IsDebugProfile() ) ){ 
                return;
            }

            string _ApplicationVersion = BuildEnv.instance.GetFullVersionNumber();
            // A 300×70 box anchored to the bottom-right corner of the screen.
            Rect rec    = new Rect ( Screen.width - 300, Screen.height - 70, 300, 70 );
            string          activityNameTag = _ApplicationVersion + "\n " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n " 
                                            + GetActivityName() + "\n" ;
            
            GUI.Box( rec, activityNameTag);      
        }
        
    }
}
