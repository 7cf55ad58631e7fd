/*
 * Links handwriting recognition boxes to a list of pipes. At start it finds a NbrRecoMultiBox in
 * the scene and, for each pipe, disables its touch collider and registers a left and a right box
 * beside the write panel. Each frame it checks every pipe's pair: two recognized digits create a
 * two-digit value, while a lone right digit recognized over a second ago, with no writing in
 * progress, creates a one-digit value. Two seconds after a creation, the multibox content is
 * cleared. m_LDateTime holds that clear time per pipe, with DateTime.MinValue meaning idle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using TalreLin.School.Core.Menus.SuccessfulFeedback;

using TalreLin.School.Core.Activities.Quiz;

using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.BigNoomsAndFlames_Sandbox
{
    using TalreLin.School.Activities.LongAddition_Sandbox.Scripts.BasketScript;
    using System;

    public class NbrRecoBoxLauncher : MonoBehaviour
    {
        [SerializeField]
        List<PipeVlb> m_LPipe;
        [SerializeField]
        Transform m_RootWritePanel;

        NbrRecoMultiBox m_NbrRecoMultiBox;

        public class BoxPipeID : List<int>
        {
        }
        /// <summary>
        /// Entry i holds pipe i's two box indices, left box first.
        /// </summary>
        readonly List<BoxPipeID> m_LBoxID = new List<BoxPipeID>();
        readonly List<DateTime> m_LDateTime = new List<DateTime>();
        VALROVIA.Basket.BkSoundMgr m_BkSoundMgr = new VALROVIA.Basket.BkSoundMgr();

        void Start()
        {
            
            // Skips Unity's GUILayout pass for this component, which OnGUI doesn't use here.
            useGUILayout = false;

            m_NbrRecoMultiBox = GameObject.FindObjectOfType<NbrRecoMultiBox>();
            if (m_NbrRecoMultiBox != default)
            {
                List<Bounds> lBox = new List<Bounds>();

                Vector3 posRefOrigin = m_RootWritePanel.transform.position;
                for (int pipeIndex = 0; pipeIndex < m_LPipe.Count; pipeIndex++)
                {
                    m_LPipe[pipeIndex].GetTouchable().GetComponent<Collider>().enabled = false;

                    BoxPipeID indexToAdd = new BoxPipeID();
                    for (int digitIndex = 0; digitIndex < 2; digitIndex++)
                    {
                        // 2.4-unit cells spaced 2.8 apart per digit and 3.0 per pipe, with a large
                        // depth to span z; pipe 1's right box centres at the origin plus (2.8,
                        // 3.0).
                        Bounds newBounds =
                        new Bounds(
                            new Vector3(
                                posRefOrigin.x + 2.8f * digitIndex,
                                posRefOrigin.y + 3.0f * pipeIndex,
                                0),
                            new Vector3(2.4f, 2.4f, 1000)
                        );
                        lBox.Add(newBounds);
                        // Indices follow the boxes already in the multibox: with 4 existing boxes,
                        // the first new box is 4 + 1 - 1 = 4.
                        indexToAdd.Add(m_NbrRecoMultiBox.GetNbBox() + lBox.Count - 1);
                    }
                    m_LBoxID.Add(indexToAdd);
                }



                m_NbrRecoMultiBox.Prepare(lBox);


            }

            for (int pipeIndex = 0; pipeIndex < m_LPipe.Count; pipeIndex++)
            {
                // One idle entry per pipe, added even when no multibox was found.
                m_LDateTime.Add(DateTime.MinValue);
            }
        }

        void Update()
        {

            for (int pipeIndex = 0; pipeIndex < m_LPipe.Count; pipeIndex++)
            {


                NbrRecoBox boxLeft = m_NbrRecoMultiBox.GetBox(m_LBoxID[pipeIndex][0]);
                NbrRecoBox boxRight = m_NbrRecoMultiBox.GetBox(m_LBoxID[pipeIndex][1]);

                if (m_LDateTime[pipeIndex] == DateTime.MinValue &&
                    boxLeft.m_RecoDone &&
                    boxRight.m_RecoDone
                    )
                {
                    // Left 4 and right 7 create 47.
                    m_LPipe[pipeIndex].CreateT(boxLeft.m_Value * 10 + boxRight.m_Value);
                    m_LDateTime[pipeIndex] = DateTime.Now + TimeSpan.FromSeconds(2.0f);
                }

                // Covers a single digit written only in the right box, once it has stood for a
                // second and writing has stopped.
                if (!m_NbrRecoMultiBox.IsWrittingHasStarted() &&
                    m_LDateTime[pipeIndex] == DateTime.MinValue &&
                    boxRight.m_RecoDone &&
                    DateTime.Now - boxRight.m_RecoTimeStamp > TimeSpan.FromSeconds(1.0f)
                    )
                {
                    m_LPipe[pipeIndex].CreateT(boxRight.m_Value);
                    m_LDateTime[pipeIndex] = DateTime.Now + TimeSpan.FromSeconds(2.0f);
                }

                // Once the two-second wait passes, the content is cleared and the pipe returns to
                // idle so it can create again.
                if (m_LDateTime[pipeIndex] != DateTime.MinValue &&
                            m_LDateTime[pipeIndex] < DateTime.Now)
                {
                    m_NbrRecoMultiBox.ClearContent();
                    m_LDateTime[pipeIndex] = DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Forwards Unity's GUI callback to the multibox when one was found.
        /// </summary>
        void OnGUI()
        {
            if (m_NbrRecoMultiBox != default)
            {
                m_NbrRecoMultiBox.OnGUI();
            }
        }
    }
}
