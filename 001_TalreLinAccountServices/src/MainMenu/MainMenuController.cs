/*
 * Sets up the main menu scene at Start. It applies the pedestal colour, spawns an optional decor
 * prefab, and replaces the title children with a prefab loaded from Resources. It then fills the
 * profile selector from the profile manager and refills it whenever the logged-in user changes.
 * Launching a profile detaches both listeners, plays the start sound, makes that profile current
 * and starts its session without awaiting it.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using JetBrains.Annotations;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.AccountServices.MainMenu
{
    public class MainMenuController : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// titleResourcePath is a Resources path. A null or empty customDecorPrefab means no
            /// decor is spawned.
            /// </summary>
            public string titleResourcePath = "Navigation/Title_UI";
            public Color pedestalColor = Color.white;
            public string customDecorPrefab = null;
        }
        
        [Inject] private IInstantiator instantiator;
        [Inject] private IProfileSessionManager profileSessionManager;
        [Inject] private ILoginAccessController loginAccess;
        [SerializeField] private float startVolume = .5f;
        [Inject] private ISyncProfileManager profileManager;
        [Inject] private ProfileAvatarBundle profileAvatarBundle;
        /// <summary>
        /// Read directly in InitializeCustomization at Start, so it must be set either by injection
        /// or in the inspector.
        /// </summary>
        [SerializeField] [InjectOptional] private Settings settings;

        [Header("Dependencies")] 
        [SerializeField] private GameObject titleContainer = null;
        [SerializeField] private GameObject tutorArrow = null;
        [SerializeField] private ProfileSelectorView profileSelector = null;
        [SerializeField] private Image pedestal = null;
        [SerializeField] private Transform customDecorContainer = null;
        [SerializeField] private AudioClip start = null;
        
        private void Start()
        {
            InitializeCustomization();

            profileSelector.onProfileLaunched += OnProfileLaunched;
            loginAccess.OnCurrentUserChanged += OnCurrentUserChanged;
            tutorArrow.SetActive(!profileManager.Any()); // Show tutor arrow if there is no profiles.
            // Not awaited: population happens after a delay, once Start has returned.
            InitializeProfileSelectorAsync();
        }

        private void OnProfileLaunched(string profileId)
        {
            // Detaching first stops later user changes from repopulating the selector during the
            // launch, and stops a second launch event from starting another session.
            RemoveListeners();

            if (start)
            {
                // Plays the clip at the main camera's position with startVolume, which is 0.5 by
                // default.
                AudioSource.PlayClipAtPoint(start,Camera.main.transform.position, startVolume);
            }
            
            // The launched profile is selected first: the profile scene plays the current profile.
            profileManager.Current = profileManager.Get(profileId);
            // Forget means this method returns before the session has started, and errors are not
            // handled here.
            profileSessionManager
                .Start(profileManager.Current)
                .Forget();
        }
        
        /// <summary>
        /// Calling RemoveListeners again after a launch does no harm, because removing a handler
        /// that is not attached has no effect.
        /// </summary>
        private void OnDestroy()
        {
            RemoveListeners();
        }

        private void RemoveListeners()
        {            
            profileSelector.onProfileLaunched -= OnProfileLaunched;
            loginAccess.OnCurrentUserChanged -= OnCurrentUserChanged;
        }

        /// <summary>
        /// The user argument is ignored; the selector is rebuilt from whatever profiles the manager
        /// holds now.
        /// </summary>
        private void OnCurrentUserChanged([CanBeNull] VALROVIA.Backend.UserBackend.IUserInfo currentUser) => InitializeProfileSelectorAsync();

        private async UniTask InitializeProfileSelectorAsync()
        {
            // The destroy token cancels the wait if this object is destroyed, so Populate never
            // runs on a destroyed menu.
            await UniTask.Delay(200, cancellationToken: this.GetCancellationTokenOnDestroy()); // This is a workaround so that if the application just started, it prevent seeing the rotation on the selector, new items look fine. 
            // Each profile is mapped to view data with the injected avatar bundle.
            profileSelector.Populate(profileManager.Select(profile => profile.ToViewData(profileAvatarBundle)));
            // The selector is hidden when there are no profiles.
            profileSelector.SetVisible(profileSelector.Profiles.Any());
        }

        private void InitializeCustomization()
        {
            pedestal.color = settings.pedestalColor;
            
            if(!string.IsNullOrEmpty(settings.customDecorPrefab))
                instantiator.InstantiatePrefabResource(settings.customDecorPrefab, customDecorContainer);
                
            // Unity's Destroy takes effect at the end of the frame, so the old title children
            // still exist while the new one is added.
            foreach(Transform child in titleContainer.transform)
                Destroy(child.gameObject);
            
            instantiator.InstantiatePrefab(Resources.Load(settings.titleResourcePath), titleContainer.transform);
        }
    }
}
