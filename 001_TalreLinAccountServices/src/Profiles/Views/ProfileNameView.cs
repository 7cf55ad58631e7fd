/*
 * Shows a profile's name in a Text label. The label is redrawn in Start and each time Profile is
 * assigned, so a value set before Start appears at once and is drawn again in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>
    /// Simple text that displays the profile name
    /// </summary>
    public class ProfileNameView : View, IProfileView
    {
        [SerializeField] private Text text;
        /// <summary>
        /// Filled from the inspector or by optional injection; when neither supplies it, the
        /// default struct has a null name.
        /// </summary>
        [SerializeField, InjectOptional] private ProfileViewData profileViewData;
        
        public ProfileViewData Profile
        {
            get => profileViewData;
            set
            {
                profileViewData = value;
                Refresh();
            }
        }

        public override void Start()
        {
            base.Start();
            Refresh();
        }

        private void Refresh()
        {
            text.text = profileViewData.name;
        }
    }
}
