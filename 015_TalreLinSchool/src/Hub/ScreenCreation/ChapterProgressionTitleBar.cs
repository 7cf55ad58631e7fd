/*
 * Title bar that, on each refresh, shows the chapter's localized name and icon. It also fills a
 * slider with the share of the chapter's trackable activities that the status marks complete. To
 * get that share it walks every theme and session of the chapter in the injected curriculum and
 * keeps two counts.
 */
using System.Linq;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class ChapterProgressionTitleBar : IconOnlyTitleBar
    {
        [Inject] private ICurriculum curriculum;
        [Inject] private StatusManager status;

        [SerializeField] private Text theme;
        [SerializeField] private Slider progression;

        protected override void RefreshFunction(int chapterId)
        {
            theme.text = HubLocalizationUtility.GetChapter(chapterId);
            // The base call sets the icon and throws ArgumentException for a chapter with no icon,
            // after the theme text has already been set.
            base.RefreshFunction(chapterId);

            int totalGames = 0;
            int totalGameStatuted = 0;

            foreach(var themeInfo in curriculum.Chapters[chapterId].Themes)
            {
                foreach (ISessionInfo session in themeInfo.Sessions)
                {
                    totalGames += session.GetTrackableActivities().Count();
                    foreach (IActivityInfo activity in session.Activities)
                    {
                        // The IsTrackable check keeps the numerator to the same kind of activity
                        // that the denominator counts.
                        if (activity.IsTrackable() && status.Status.GetActivityComplete(activity))
                        {
                            totalGameStatuted++;
                        }
                    }
                }
            }
            // The float casts give a fraction from 0 to 1, so 3 complete out of 12 trackable sets
            // the slider to 0.25.
            progression.value = (float)totalGameStatuted / (float) totalGames;
        }
    }
}
