/*
 * Drag-and-drop spot for mergeable sushis that drops its four event callbacks on destroy so no
 * listener stays referenced.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiSpot : DrageableSpot<SushiMergeableBase>
    {
        private void OnDestroy()
        {
            m_OnCompute = null;
            m_OnEnter = null;
            m_OnExit = null;
            m_OnStay = null;
        }
    }
}
