/*
 * Trims the AlgoBot sandbox carousel to the configured page count and picks the first page shown.
 * After the base configuration, every page and pagination child above MaxPageIndex is destroyed,
 * and the scroll snap starts on CurrentPageIndex.
 */
using TalreLin.School.Core.Activities.Sandbox;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace TalreLin.School.Activities.AlgoBot_Sandbox
{
    public class AlgoBotSandbox :
        ActivitySandboxController<AlgoBotSandboxConfig>
    {
        [SerializeField]
        private HorizontalScrollSnap scroll;

        [SerializeField]
        private Transform pageContainer;
        
        [SerializeField]
        private PaginationGroup paginationGroup;
        
        public override void Configure(AlgoBotSandboxConfig config)
        {
            base.Configure(config);

            // Unity's Destroy takes effect at the end of the frame, so indices stay stable during
            // the loop; with MaxPageIndex 2 and five pages, indices 3 and 4 go.
            for (var i = 0; i < pageContainer.childCount; i++)
            {
                if (i <= config.MaxPageIndex) continue;

                Destroy(pageContainer.GetChild(i).gameObject);
            }
            
            for (var i = 0; i < paginationGroup.transform.childCount; i++)
            {
                if (i <= config.MaxPageIndex) continue;

                Destroy(paginationGroup.transform.GetChild(i).gameObject);
            }

            scroll.StartingScreen = config.CurrentPageIndex;
        }
    }
}
