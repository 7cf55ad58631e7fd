/*
 * Binds a lever to the slasher's quotition mode. The lever starts at the current mode, flipping it
 * sets the mode, and it is deactivated while the slasher is working. OnDestroy removes the
 * handlers from both objects.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.SushiSlasher
{
    public class SushiSlasherQuotitionModeSwitcher : MonoBehaviour
    {
        [SerializeField] private SushiSlasher sushiSlasher = default(SushiSlasher);
        [SerializeField] private Levier.Levier switcher = default(Levier.Levier);

        private void Awake()
        {
            // Synced before subscribing, so a change event raised by SetIsOn does not call back
            // into the slasher.
            this.switcher.SetIsOn(this.sushiSlasher.QuotitionMode);
            this.switcher.m_OnValueChanged += this.SwitchQuotitionMode;
            this.sushiSlasher.onWorkStart += this.LockSwitcher;
            this.sushiSlasher.onWorkEnd += this.UnlockSwitcher;
        }

        /// <summary>
        /// called by parent instance to configure active mode of sushi partition if lesson is showing only one mode
        /// </summary>
        public void ConfigureEnabledModes(bool quotitionEnabled, bool partitionEnabled)
        {
            // With exactly one mode enabled the lever is hidden and that mode is forced; with both
            // or neither enabled nothing changes.
            if (quotitionEnabled && !partitionEnabled)
            {
                this.switcher.gameObject.SetActive(false);
                this.SwitchQuotitionMode(true);
                return;
            }
            if (!quotitionEnabled && partitionEnabled)
            {
                this.switcher.gameObject.SetActive(false);
                this.SwitchQuotitionMode(false);
                return;
            }
        }

        private void LockSwitcher(SushiSlasher _sushiSlasher)
        {
            this.switcher.SetIsActivated(false);
        }

        private void UnlockSwitcher(SushiSlasher _sushiSlasher)
        {
            this.switcher.SetIsActivated(true);
        }

        private void SwitchQuotitionMode(bool _value)
        {
            this.sushiSlasher.SetQuotitionMode(_value);
        }

        private void OnDestroy()
        {
            // Unity reports destroyed objects as null, so a reference torn down first is skipped.
            if (this.switcher != null)
            {
                this.switcher.m_OnValueChanged -= this.SwitchQuotitionMode;
            }

            if (this.sushiSlasher != null)
            {
                this.sushiSlasher.onWorkStart -= this.LockSwitcher;
                this.sushiSlasher.onWorkEnd -= this.UnlockSwitcher;
            }
        }
    }
}
