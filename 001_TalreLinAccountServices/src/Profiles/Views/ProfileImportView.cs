/*
 * Lists profiles that can be imported and reports the chosen ones through onProfileImport. In
 * Single mode, each item's "import" action imports that one profile. In Multiple mode, a separate
 * button imports every selected, interactable profile. Start configures the list and the link,
 * then sets ViewState to Waiting, which shows the waiting view. A link button opens a page built
 * from the backend host and the import path.
 */
using UnityEngine;
using valrovia.ViewSystem;
using System.Collections.Generic;
using System;
using UniRx;
using Zenject;
using UnityEngine.UI;
using System.Linq;
using TalreLin.AccountServices.Profiles.Controller;
using TalreLin.AccountServices.Backend;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileImportView : View
    {
        [Inject(Optional = true), SerializeField]
        private BackendSettings backendSettings;
        [Inject(Optional = true), SerializeField]
        private ProfileImportSettings settings;
        [SerializeField, Inject(Optional = true)]
        private ProfileImportViewSettings viewSettings;

        [SerializeField]
        private ProfileMultiList profileList;

        [SerializeField]
        private Button importMultiple;

        [SerializeField]
        private State state;

        [SerializeField]
        private View waiting;

        [SerializeField]
        private Button link;
        [SerializeField]
        private Text linkDisplay;

        public event ProfileImportViewEvent onProfileImport;
        public State ViewState
        {
            get => state;
            set
            {
                // Equal values return early, so if the serialized state is already Waiting,
                // Start's assignment skips SetVisible.
                if (state == value)
                {
                    return;
                }
                state = value;
                waiting.SetVisible(state == State.Waiting);
            }
        }

        public IEnumerable<ProfileListItemView> ProfileItems => profileList.ProfileItems;

        public override void Start()
        {
            base.Start();
            InitializeImportMode();
            InitializeLink();
            ViewState = State.Waiting;
        }

        private void InitializeLink()
        {
            // Throttle emits only after 100 ms with no further clicks, so a burst of clicks opens
            // the page once.
            link
                .OnClickAsObservable()
                .Throttle(TimeSpan.FromMilliseconds(100))
                .Subscribe(_ => Application.OpenURL(linkDisplay.text))
                .AddTo(this);
            
            linkDisplay.text = $"{backendSettings.host}/{settings.importPath}";
            if (!linkDisplay.text.StartsWith("https://"))
            {
                linkDisplay.text = $"https://{linkDisplay.text}";
            }
        }

        private void InitializeImportMode()
        {
            switch (settings.importMode)
            {
                case ProfileImportMode.Single:
                // Any mode other than Multiple is handled as Single.
                default:
                    profileList.Setting.listSettings.profileListItemPrefab = viewSettings.importSingleItemPrefab;
                    // Assigning Setting back to itself runs its setter with the changed prefab.
                    profileList.Setting = profileList.Setting;
                    profileList.onProfileAction += OnProfileAction;
                    break;
                case ProfileImportMode.Multiple:
                    // Multiple mode does not listen to item actions; importing goes through the
                    // importMultiple button.
                    profileList.Setting.listSettings.profileListItemPrefab = viewSettings.importMultipleItemPrefab;
                    profileList.Setting = profileList.Setting;
                    break;
            }


            importMultiple.gameObject.SetActive(settings.importMode == ProfileImportMode.Multiple);
            // The click subscription is made in both modes, though the button is only active in
            // Multiple mode.
            importMultiple.OnClickAsObservable().Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(_ => OnImportClick()).AddTo(this);
        }

        private void OnDestroy()
        {
            profileList.onProfileAction -= OnProfileAction;
        }

        public void Update()
        {
            // This is recomputed every frame, so the button follows selection changes.
            importMultiple.interactable = profileList.Profiles.Any(i => i.selected && i.interactable);
            var setting = profileList.Setting;
            // Hides the empty message while waiting, so a list that is still loading is not shown
            // as empty.
            setting.listSettings.emptyMessageEnabled = ViewState != State.Waiting;
            profileList.Setting = setting;
        }

        private void OnProfileAction(ProfileListItemView profile, string action)
        {
            if (action == "import")
            {
                // The single profile is wrapped in an array to match the batch-shaped event.
                onProfileImport?.Invoke(new ProfileViewData[] { profile.Profile });
            }
        }

        private void OnImportClick()
        {
            onProfileImport?.Invoke(profileList.Profiles.Where(i => i.selected && i.interactable).ToArray());
        }

        public void Populate(IEnumerable<ProfileViewData> profiles)
        {
            profileList.Populate(profiles);
        }

        public void Clear()
        {
            profileList.Clear();
        }

        public delegate void ProfileImportViewEvent(IEnumerable<ProfileViewData> profiles);

        public enum State
        {
            Ready, Waiting
        }
    }
}
