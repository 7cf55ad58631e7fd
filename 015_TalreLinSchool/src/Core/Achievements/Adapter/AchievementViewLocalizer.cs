/*
 * Styles each achievement view when the achievement menu conditions it, and copies a thumbnail
 * into the enlarged viewer on zoom. For text thumbnails, the default font is used when the text
 * component's object name contains COIN or the guid contains TIMEDIGIT. Otherwise the localized
 * NumberFont is applied and the text is reformatted as a math expression. Conditioning also
 * re-attaches the zoom handler, which shows the formatted thumbnail text in the thumbnail's font.
 */
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Achievements.Components;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Core.Achievements.Adapter
{
    public class AchievementViewLocalizer : IAchievementViewConditioner, IInitializable
    {
        [Inject] private VALROVIA.Glocalization.LocaleManager localeManager;
        [Inject] private AchievementAdapterSettings settings;
        [Inject] private AchievementMenuViewManager viewManager;
        [Inject] private VALROVIA.Glocalization.LocalizationManager localizationManager;

        public void Initialize()
        {
        }

        public void Condition(IAchievement achievement, IAchievementView view)
        {
            // Detaching before attaching keeps a single zoom subscription when the same view is
            // conditioned more than once.
            view.OnZoomRequest -= OnViewZoomRequest;
            OnAchievementRefreshed(achievement, view);
            view.OnZoomRequest += OnViewZoomRequest;
        }


        public void OnAchievementRefreshed(IAchievement achievement, IAchievementView view)
        {
            if (achievement.ThumbnailType == AchievementThumbnailType.Text)
            {
                // The as-cast yields null both when no text component exists and when it is not an
                // AchievementTextBase; both cases fall through to the number font.
                var textComponent = achievement.GetComponent<IAchievementTextBased>() as AchievementTextBase;
                if (textComponent)
                {
                    if (textComponent.name.Contains("COIN") || achievement.Guid.Contains("TIMEDIGIT"))
                        ApplyDefaultFont(view as AchievementView);
                    else ApplyNumberFont(view as AchievementView);
                }
                else
                    ApplyNumberFont(view as AchievementView);
            }
        }

        private void OnViewZoomRequest(VALROVIA.Achievements.IAchievementView view)
        {
            // Both lookups include inactive children, so a hidden Text is still found; the viewer
            // gets the formatted copy of the thumbnail text and the same font.
            Text thumbnailText = (view as VALROVIA.Achievements.AchievementView).GetComponentInChildren<Text>(true);
            Text presentedViewText = viewManager.AchievementViewer.GetComponentInChildren<Text>(true);
            presentedViewText.text = VALROVIA.MathExpression.MathExpressionFormatter.Format(thumbnailText.text);
            presentedViewText.font = thumbnailText.font;
        }

        private void ApplyDefaultFont(AchievementView view)
        {
            Text txt = view.GetComponentInChildren<Text>();
            if (txt != null)
            {
                txt.font = settings.defaultFont;
            }

        }

        private void ApplyNumberFont(AchievementView view)
        {
            Text txt = view.GetComponentInChildren<Text>();
            if (txt != null)
            {
                Font numberFont = localizationManager.Get<Font>("NumberFont");
                txt.font = numberFont;
                txt.fontStyle = FontStyle.Normal;
                // The material is taken from the new font so the glyphs render from that font's
                // texture rather than the previous one's.
                txt.material = txt.font.material;
                txt.text = VALROVIA.MathExpression.MathExpressionFormatter.Format(txt.text);
            }
        }
    }
}
