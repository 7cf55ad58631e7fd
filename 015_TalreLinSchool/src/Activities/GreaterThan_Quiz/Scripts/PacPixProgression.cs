/*
 * Sets up one level of the greater-than quiz from m_Progression. ComputeProg resets the level
 * fields, then a switch chooses the value range, the style name for each side, the step count,
 * forced values, side scales and forced answer, and rewrites the manager's m_LAllowed, which
 * decides whether PacPixMgr accepts or explodes a drawn sign. Levels -2, -1 and 3 also start a
 * tutorial on m_Tuto with the one style they allow. The constructor stores the manager and runs
 * ComputeProg once with m_Progression at 0, a level that never touches m_Tuto; m_Tuto only needs
 * assigning before ComputeProg runs for levels -2, -1 or 3.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts
{
    public class PacPixProgression
    {
        public PacPixMgr m_PPxMgr;

        public TalreLin.School.Core.Valuables.Scripts.ValueableBk m_VlbBk;

        public int m_Progression;
        public int m_CurrentProgStep;

        public int m_ProgStep;
        public int m_ValueMin;
        public int m_ValueMax = 5;
        public int m_ValueInter;


        public string m_GOLeft = "";
        public string m_GORight = "";

        /// <summary>
        /// -1 means no forced value; levels -2 to 0 force both sides to 1, level 3 to 2, and level
        /// 4 to one shared random value.
        /// </summary>
        public int m_ForcedValueL = -1;
        public int m_ForcedValueR = -1;

        public PacPixTuto m_Tuto;

        /// <summary>
        /// Side scales; levels -2, -1 and 0 shrink one side to 0.2.
        /// </summary>
        public float m_SclL = 1;
        public float m_SclR = 1;

        /// <summary>
        /// ComputeProg resets this to 88; only levels -2, -1 and 0 replace it, with -1 or 1.
        /// </summary>
        public int m_ForceAnswer = 88;

        /// <summary>
        /// ComputeProg sets both to false and no level turns them back on.
        /// </summary>
        public bool m_ShowCArdL = true;
        public bool m_ShowCArdR = true;


        // Style sz.
        private string GetSz(params string[] _aSz)
        {
            int nW = Random.Range(0, _aSz.Length);
            return _aSz[nW];
        }
        /// <summary>
        /// Set only by level 1 and cleared by ComputeProg for every other level.
        /// </summary>
        public bool m_SameSize = false;



        public PacPixProgression(PacPixMgr _ppxMgr)
        {
            m_PPxMgr = _ppxMgr;
            ComputeProg();
        }

        public void ComputeProg()
        {
            // Defaults first, so each level sets only what differs; the default accepted signs are
            // 1 and -1.
            m_SameSize = false;
            m_ForcedValueL = -1;
            m_ForcedValueR = -1;
            m_SclL = 1;
            m_SclR = 1;

            m_ForceAnswer = 88;
            m_PPxMgr.m_LAllowed.Clear();
            m_PPxMgr.m_LAllowed.Add(1);
            m_PPxMgr.m_LAllowed.Add(-1);

            m_ShowCArdL = false;
            m_ShowCArdR = false;

            string sz = "";
            switch (m_Progression)
            {
                // Level -2 shrinks the left side to 0.2, accepts only sign -1, forces answer -1
                // and demonstrates that sign after 0.5 s; level -1 mirrors it with the right side
                // small and sign 1.
                case -2:
                    m_ValueMin = 1;
                    m_ValueMax = 5;
                    m_ValueInter = 2;
                    m_GOLeft = GetSz(new[] { "Rond" });
                    m_GORight = GetSz(new[] { "Rond" });
                    m_ProgStep = 1;
                    m_ForcedValueL = 1;
                    m_ForcedValueR = 1;
                    m_ForceAnswer = -1;
                    m_Tuto.LaunchTuto(-1, 0.5f);
                    m_PPxMgr.m_LAllowed.Clear();
                    m_PPxMgr.m_LAllowed.Add(-1);
                    m_SclL = 0.2f;
                    m_SclR = 1;
                    m_ShowCArdL = false;
                    m_ShowCArdR = false;
                    break;

                case -1:
                    m_ValueMin = 1;
                    m_ValueMax = 5;
                    m_ValueInter = 2;
                    m_GOLeft = GetSz(new[] { "Rond" });
                    m_GORight = GetSz(new[] { "Rond" });
                    m_ProgStep = 1;
                    m_ForcedValueL = 1;
                    m_ForcedValueR = 1;
                    m_Tuto.LaunchTuto(1, 0.5f);
                    m_PPxMgr.m_LAllowed.Clear();
                    m_PPxMgr.m_LAllowed.Add(1);
                    m_SclR = 0.2f;
                    m_SclL = 1;
                    m_ForceAnswer = 1;
                    m_ShowCArdL = false;
                    m_ShowCArdR = false;
                    break;

                case 0:
                    m_ValueMin = 1;
                    m_ValueMax = 5;
                    m_ValueInter = 2;
                    // One shape is drawn at random and both sides use it, since GetSz over a
                    // one-element array returns that element.
                    sz = GetSz(new[] { "Rond", "Carre", "Triangle" });

                    m_GOLeft = GetSz(new[] { sz });
                    m_GORight = GetSz(new[] { sz });
                    m_ProgStep = 3;
                    m_ForcedValueL = 1;
                    m_ForcedValueR = 1;
                    // Random.Range(0, 10) yields 0 to 9, so 5 to 9, half the cases, force 1; the
                    // scales then make the left side small for -1 and the right side small for 1,
                    // as in levels -2 and -1.
                    m_ForceAnswer = Random.Range(0, 10) >= 5 ? 1 : -1;
                    m_SclL = m_ForceAnswer == -1 ? 0.2f : 1;
                    m_SclR = m_ForceAnswer == -1 ? 1 : 0.2f;
                    m_ShowCArdL = false;
                    m_ShowCArdR = false;
                    break;

                case 1:
                    m_ValueMin = 1;
                    m_ValueMax = 5;
                    m_ValueInter = 2;
                    sz = GetSz(new[] { "Rond", "Carre", "Triangle" });

                    m_GOLeft = GetSz(new[] { sz });
                    m_GORight = GetSz(new[] { sz });
                    m_ProgStep = 4;
                    m_ForcedValueL = -1;
                    m_ForcedValueR = -1;
                    // Values are left random on both sides, with m_SameSize set.
                    m_SameSize = true;
                    break;
                case 2:
                    m_ValueMin = 1;
                    m_ValueMax = 5;
                    m_ValueInter = 2;

                    sz = GetSz(new[] { "Chiffres" });
                    m_GOLeft = sz;
                    m_GORight = sz;
                    m_ProgStep = 3;
                    m_ForcedValueL = -1;
                    m_ForcedValueR = -1;
                    break;
                case 3:
                    m_ValueMin = 1;
                    m_ValueMax = 5;
                    // From level 3 on, m_ValueInter is -1 and both sides use "Chiffres".
                    m_ValueInter = -1;

                    sz = GetSz(new[] { "Chiffres" });
                    m_GOLeft = sz;
                    m_GORight = sz;
                    m_ProgStep = 1;
                    // Level 3 shows equal values, 2 and 2, accepts only sign 0 and runs the
                    // tutorial for it.
                    m_ForcedValueL = 2;
                    m_ForcedValueR = 2;
                    m_Tuto.LaunchTuto(0, 0.5f);
                    m_PPxMgr.m_LAllowed.Clear();
                    m_PPxMgr.m_LAllowed.Add(0);
                    break;
                case 4:
                    m_ValueMin = 1;
                    m_ValueMax = 5;
                    m_ValueInter = -1;

                    sz = GetSz(new[] { "Chiffres" });
                    m_GOLeft = sz;
                    m_GORight = sz;
                    m_ProgStep = 2;
                    // Integer Random.Range excludes 5, so both sides share one value from 1 to 4;
                    // sign 0 is added to the default 1 and -1.
                    int nValue = UnityEngine.Random.Range(1, 5);
                    m_ForcedValueL = nValue;
                    m_ForcedValueR = nValue;
                    m_PPxMgr.m_LAllowed.Add(0);
                    break;
                case 5:
                    m_ValueMin = 1;
                    m_ValueMax = 5;
                    m_ValueInter = -1;

                    sz = GetSz(new[] { "Chiffres" });
                    m_GOLeft = sz;
                    m_GORight = sz;
                    // Levels 5 to 8 and the default differ only in m_ValueMax: 5, 10, 100, 1000,
                    // and 10000 for any other level, below -2 or above 8; all accept -1, 0 and 1.
                    m_ProgStep = 5;
                    m_ForcedValueL = -1;
                    m_ForcedValueR = -1;
                    m_PPxMgr.m_LAllowed.Add(0);
                    break;
                case 6:
                    m_ValueMin = 1;
                    m_ValueMax = 10;
                    m_ValueInter = -1;

                    sz = GetSz(new[] { "Chiffres" });
                    m_GOLeft = sz;
                    m_GORight = sz;
                    m_ProgStep = 5;
                    m_ForcedValueL = -1;
                    m_ForcedValueR = -1;
                    m_PPxMgr.m_LAllowed.Add(0);
                    break;
                case 7:
                    m_ValueMin = 1;
                    m_ValueMax = 100;
                    m_ValueInter = -1;

                    sz = GetSz(new[] { "Chiffres" });
                    m_GOLeft = sz;
                    m_GORight = sz;
                    m_ProgStep = 5;
                    m_ForcedValueL = -1;
                    m_ForcedValueR = -1;
                    m_PPxMgr.m_LAllowed.Add(0);
                    break;
                case 8:
                    m_ValueMin = 1;
                    m_ValueMax = 1000;
                    m_ValueInter = -1;

                    sz = GetSz(new[] { "Chiffres" });
                    m_GOLeft = sz;
                    m_GORight = sz;
                    m_ProgStep = 5;
                    m_ForcedValueL = -1;
                    m_ForcedValueR = -1;
                    m_PPxMgr.m_LAllowed.Add(0);
                    break;
                default:
                    m_ValueMin = 1;
                    m_ValueMax = 10000;
                    m_ValueInter = -1;

                    sz = GetSz(new[] { "Chiffres" });
                    m_GOLeft = sz;
                    m_GORight = sz;
                    m_ProgStep = 5;
                    m_ForcedValueL = -1;
                    m_ForcedValueR = -1;
                    m_PPxMgr.m_LAllowed.Add(0);
                    break;

            }
        }

        /// <summary>
        /// Picks a random entry and, when _remove is true, takes it out so later calls with the
        /// same list cannot pick that entry again.
        /// </summary>
        private string GetString(ref List<string> _LSz, bool _remove)
        {
            int nW = Random.Range(0, _LSz.Count);
            string s = _LSz[nW];
            if (_remove)
            {
                _LSz.RemoveAt(nW);
            }
            return s;
        }
    }
}
