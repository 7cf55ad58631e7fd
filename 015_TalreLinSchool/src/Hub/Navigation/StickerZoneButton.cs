/*
 * Drives the sticker-zone button. The pack count chooses between a zero-packs state and a
 * multiple-packs state and is shown in a label, a background spins every frame, and clicks are
 * passed on to the Click action. Update compares packCount with packCountOld every frame, so a
 * change to the serialized packCount, for example from the Inspector, takes effect on the next
 * frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Hub.Navigation
{
    /// <summary>
    /// Manage the button that opens the Sticker Zone, the logic and aspect of
    /// the button changes depending on the number of opened packs
    /// </summary>
    public class StickerZoneButton : MonoBehaviour
    {
        public Action Click;

        [SerializeField]
        private Button button;

        [SerializeField]
        private Transform ZeroPacksState;

        [SerializeField]
        private Transform MultiplePacksState;

        [SerializeField]
        private Transform rotatingBackground;

        [SerializeField]
        private Text text;

        [SerializeField]
        private float rotationSpeed;

        [SerializeField]
        private int packCount = 0;

        private int packCountOld;

        public void Start()
        {
            SetPackCount(packCount);
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            // With no subscriber, a click does nothing.
            if (Click != null)
                Click();
        }

        public void SetPackCount(int count)
        {
            // A count of 0 shows the zero-packs state and a positive count shows the
            // multiple-packs state. A negative count shows neither, though the label still shows
            // the number, such as -1.
            ZeroPacksState.gameObject.SetActive(count == 0);
            MultiplePacksState.gameObject.SetActive(count > 0);
            text.text = count.ToString(); ;
            packCount = count;
            packCountOld = count;
        }

        public void Update()
        {
            UpdatePackCountOld();
            // rotationSpeed is in degrees per frame, so the spin rate depends on the frame rate.
            rotatingBackground.Rotate(0, 0, rotationSpeed);
        }

        private void UpdatePackCountOld()
        {
            if (packCount != packCountOld)
            {
                SetPackCount(packCount);
            }
        }
    }
}
