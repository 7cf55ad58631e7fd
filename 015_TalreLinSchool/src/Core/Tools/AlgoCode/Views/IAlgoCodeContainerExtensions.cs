/*
 * Helpers shared by node containers. GetContainer asks a container where its next child belongs by
 * passing its current child count as the index. GetRecursiveActionCount counts every action under
 * an action container, at any depth.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public static class IAlgoCodeContainerExtensions
    {
        public static RectTransform GetContainer(this IAlgoCodeNodeContainer me)
        {
            return me.GetContainer(me.ChildrenCount);
        }

        public static int GetRecursiveActionCount(this IAlgoCodeNodeActionContainer me)
        {
            int count = 0;
            for (int i = 0; i < me.ActionContainer.childCount; i++)
            {
                var actionContainer = me.ActionContainer.GetChild(i).GetComponent<IAlgoCodeNodeActionContainer>();
                // A nested container counts itself plus its own actions, so a child holding two
                // plain actions adds 3.
                if (actionContainer != null)
                    count += actionContainer.GetRecursiveActionCount() + 1;
                else
                    count++;

            }

            return count;
        }

    }
}
