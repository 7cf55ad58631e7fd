/*
 * Edits a profile's name and avatar in a panel, with an embedded ProfileAvatarEditorView and a
 * spinner shown while Waiting is set. Name edits and avatar changes are copied into the profile as
 * they happen. Each frame, Update enables the validate button only for a name that is not blank
 * and lets the Return key validate. Validating cleans up the name before raising onValidate.
 * Closing or clicking the overlay hides the panel and raises onClose.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using valrovia.ViewSystem;
using System.Text.RegularExpressions;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileEditorView : View, IProfileView
    {
        [Header("Dependencies"),SerializeField]
        private InputField profileName;

        [SerializeField]
        private Button overlay;
        [SerializeField]
        private Button validate;
        [SerializeField]
        private Button close;

        [SerializeField]
        private ProfileAvatarEditorView avatarEditor;
        [SerializeField]
        private View spinner;

        [SerializeField]
        private Transform inline;

        [Header("Parameters"), SerializeField]
        private bool validateOnClose;

        [SerializeField]
        private bool randomizeAvatarOnOpen;

        [SerializeField]
        private ProfileViewData profile;
        [SerializeField, Inject(Optional = true)]
        private ProfileAvatarBundle avatarBundle;

        public ProfileViewData Profile
        {
            get => profile;
            set
            {
                profile = value;
                Refresh();
            }
        }

        public bool NameInputEnabled
        {
            get => profileName.interactable;
            set => profileName.interactable = value;
        }

        public bool Waiting
        {
            get
            {
                return spinner.Visible;
            }
            set
            {
                spinner.SetVisible(value);
            }
        }

        public override void Start()
        {
            base.Start();
            Refresh();
            overlay.onClick.AddListener(OnHide);
            validate.onClick.AddListener(OnValidate);
            close.onClick.AddListener(OnClose);
            profileName.onValueChanged.AddListener(OnProfileNameChanged);
            avatarEditor.onAvatarChange += OnAvatarChange;
        }

        void OnDestroy()
        {
            overlay.onClick.RemoveListener(OnHide);
            validate.onClick.RemoveListener(OnValidate);
            close.onClick.RemoveListener(OnClose);
            profileName.onValueChanged.RemoveListener(OnProfileNameChanged);
            avatarEditor.onAvatarChange -= OnAvatarChange;
        }

        private void Update()
        {
            // Checking the trimmed name also rejects names made only of spaces.
            validate.interactable = !string.IsNullOrEmpty(profile.name) && !string.IsNullOrEmpty(profile.name.Trim());
            // Keeps inline as the first child, so UI ordering draws it beneath its siblings.
            if (inline.transform.GetSiblingIndex() != 0)
            {
                inline.transform.SetSiblingIndex(0);
            }
            // GetKeyUp is true only in the frame the key is released, so holding Return validates
            // once.
            if (validate.interactable && Input.GetKeyUp(KeyCode.Return))
            {
                OnValidate();
            }
        }

        private void OnProfileNameChanged(string name)
        {
            profile.name = name;
        }

        private void OnAvatarChange(IProfileView view)
        {
            profile.avatar = view.Profile.avatar;
        }

        private void OnClose()
        {
            SetVisible(false);

            // Here onValidate is raised directly, without the cleanup done in OnValidate, and
            // before onClose.
            if (validateOnClose)
            {
                onValidate?.Invoke(this);
            }
            onClose?.Invoke(this);
        }

        private void OnValidate()
        {
            // Any non-empty name passes this check, so keeping out blank names rests on the
            // interactable state set in Update.
            if (profile.name.Length > 0)
            {
                profile.name = profile.name.Trim();
                // Runs of two or more spaces become one; for example, "  Ann   Lee " trims to "Ann
                // Lee" and then becomes "Ann Lee".
                profile.name = Regex.Replace(profile.name, " {2,}", " ");
                onValidate?.Invoke(this);
            }
        }

        private void OnHide()
        {
            SetVisible(false);
            onClose?.Invoke(this);
        }

        public void Refresh()
        {
            profileName.text = profile.name;

            // The avatar editor's Profile setter looks up the avatar and raises onAvatarChange.
            avatarEditor.Profile = profile;
        }

        public override IEnumerator SetVisibleAnimation(bool visible)
        {
            if (visible && randomizeAvatarOnOpen)
            {
                // A random avatar is picked before the show animation runs, so the panel opens
                // with it already shown.
                profile.avatar = avatarBundle.GetRandomAvatar();
                Refresh();
            }
            yield return base.SetVisibleAnimation(visible);
        }

        public event ProfileViewDelegate onValidate;
        public event ProfileViewDelegate onClose;
    }
}
