/*
 * Shows the code of the session that is currently launched when its button is clicked. It looks up
 * the session in the status and asks the session code manager for the code string. It then drops
 * the dots, wraps each remaining character as a one-character string in a BananaCode, hands that
 * to the view and makes the view visible.
 */
using System;
using System.Linq;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

// ReSharper disable InconsistentNaming

namespace TalreLin.School.Hub.SessionGuidelines.BananaCode.Scripts
{
    public class BananaCodeViewController : MonoBehaviour
    {
        [Inject] private StatusManager status;
        [Inject] private SessionCodeManager sessionCodeManager;
        [SerializeField] private BananaCodeView bananaCodeView;
        [SerializeField] private Button showCodeButton;

        private void Start()
        {
            // Start adds the click listener and OnDestroy removes it, so the two stay paired.
            showCodeButton.onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
            ShowBananaCode();
        }

        public void ShowBananaCode()
        {
            bananaCodeView.SetDigits(GetBananaCode());
            bananaCodeView.SetVisible(true);
        }

        private BananaCode GetBananaCode()
        {
            var codeDigicode = GetSessionDigicode();
            // Dots are dropped and each other character becomes one digit string; for example, a
            // code shaped like 12.34 gives the four digits 1, 2, 3 and 4.
            return new BananaCode(codeDigicode
                .Where(c => c != '.')
                .Select(c => c.ToString())
            );
        }

        private string GetSessionDigicode()
        {
            var sessionInfo = status.Status.LaunchedSession;
            // With no launched session this throws, instead of showing an empty code.
            if (sessionInfo == null)
            {
                throw new InvalidOperationException("No session launched");
            }

            return sessionCodeManager.GetCodeFromSessionInfo(sessionInfo);
        }

        private void OnDestroy()
        {
            showCodeButton.onClick.RemoveListener(OnClicked);
        }
    }
}
