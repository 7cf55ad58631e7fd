/*
 * Sandbox controller that applies a NumberLineCSandboxConfig to its scene objects. It shows or
 * hides both number pipes together, gives both the same maximum value, sets both scrolls' lower
 * bound from the line length, and passes that length to the number line.
 */
using System;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Tools.NbrLineC;
using TalreLin.School.Utilities.Scroll;
using UnityEngine;
using Random = System.Random;

namespace TalreLin.School.Activities.NumberLineC_Sandbox
{
    public class NbrLineCSbx : ActivitySandboxController<NumberLineCSandboxConfig>
    {
        [SerializeField] private MultiPipeBase m_MPipeNums = null;		// Multi pipe
        [SerializeField] private MultiPipeBase m_MPipeNums10 = null;	// Multi pipe
        [SerializeField] private ScrollBase    m_Scroll    	 = null;		// Scroll

        [SerializeField] private ScrollBase    m_ScrollKB    	= null; // Scroll
        
        [SerializeField] private NbrLineC m_NbrLineC = null;


        public override void ComputeConfig(NumberLineCSandboxConfig config)
        {
            base.ComputeConfig(config);
            
            m_MPipeNums.gameObject.SetActive(config.Nums);
            m_MPipeNums10.gameObject.SetActive(config.Nums);
            
            m_MPipeNums.SetMaxValue(config.MaxValue);
            m_MPipeNums10.SetMaxValue(config.MaxValue);
            
            var currentBornMin = m_Scroll.GetBornMin();
            // Only the vertical lower bound changes: MaxLine 100 gives y = -100, and the other
            // components of the current bound are kept.
            currentBornMin.y = -config.MaxLine;
            m_Scroll.SetBornMin(currentBornMin);
            // Scroll clavier
            m_ScrollKB.SetBornMin(currentBornMin);

            m_NbrLineC.SetNumberMax(config.MaxLine);
        }
    }
}
