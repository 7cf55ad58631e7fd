/*
 * Adds a title label to the simple dialog. Each translation pass runs the base message translation
 * first, then fills the title from its own key, which takes no arguments. The title is skipped
 * when no label is assigned.
 */
using TalreLin.AccountServices.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    public class LoginAccessSimpleDialogWithTitleView : LoginAccessSimpleDialogView
    {
        [SerializeField] private Text dialogTitle;
        [SerializeField] private string dialogTitleTranslationKey;

        protected override void TranslateUI()
        {
            base.TranslateUI();

            if (dialogTitle)
            {
                dialogTitle.text = LegacyLocalizationManager.Get(dialogTitleTranslationKey);
            }
        }
    }
}
