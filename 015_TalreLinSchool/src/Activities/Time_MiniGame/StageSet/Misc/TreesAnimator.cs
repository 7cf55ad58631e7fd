/*
 * Switches the scenery between summer and winter by month. The winter trees and both snow objects
 * show from November through January, and the summer trees show for the rest of the year. The four
 * objects are found by name once, in Start.
 */
using UnityEngine;
using TalreLin.School.Activities.Time_MiniGame.DateTime;


namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Misc
{
    public class TreesAnimator : MonoBehaviour
    {
        [SerializeField]
        private DateTimeManager dateTimeManager;

        private GameObject summerTrees;

        private GameObject winterTrees;

        private GameObject neige1;

        private GameObject neige2;

        public void Start()
        {
            summerTrees = GameObject.Find("ArbresEte");
            winterTrees = GameObject.Find("ArbresHiver");
            neige1 = GameObject.Find("Neige1");
            neige2 = GameObject.Find("Neige2");
        }

        public void Update()
        {
            var date = dateTimeManager.GetDateTime();

            // Month > 10 or Month < 2 selects months 11, 12 and 1.
            if(date.Month > 10 || date.Month < 2)
            {
                winterTrees.SetActive(true);
                summerTrees.SetActive(false);
                neige1.SetActive(true);
                neige2.SetActive(true);
            }
            else
            {
                winterTrees.SetActive(false);
                summerTrees.SetActive(true);
                neige1.SetActive(false);
                neige2.SetActive(false);
            }
        }
    }
}
