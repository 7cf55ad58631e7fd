/*
 * Creates, extends and removes groups of grid cells on one panel, and writes their sizes and
 * running totals to two text displays. StartGroup clones the hidden template and makes the clone
 * the current group, and TryExtendCurrentGroup adds cells to it. Clear and TestAllGroup remove
 * cells and then whole groups, and ShowInfo or RewriteAllGroupInfo refresh the text. Init must run
 * first, since every group takes the panel and its item size from it.
 */
namespace TalreLin.School.Activities.MultGrid_Sandbox.Script
{
    using System.Collections.Generic;
    using UnityEngine;

    public class MSBGroupMgr : MonoBehaviour
    {
        [SerializeField] private GameObject m_GroupModel = null;
        [SerializeField] private Transform m_GroupDirectory = null;

        private MSBPanelItem m_PanelItem;
        private List<MSBGroup> m_LGroup = new List<MSBGroup>();
        private MSBGroup m_CurrentGroup;

        [SerializeField] private MSBTextGroup m_TextGroup_Groups = null;
        [SerializeField] private MSBTextGroup m_TextGroup_TotalInGroup = null;

        public void Init(MSBPanelItem _PanelItem)
        {
            m_PanelItem = _PanelItem;
            m_GroupModel.SetActive(false);

            m_TextGroup_TotalInGroup.StartMove("0");
        }
        public void Update()
        {

        }

        public void StartGroup(Vector2 Pij)
        {
            // SetPanel and SetScale come before InitPosition because the group lays out its first
            // sprite inside InitPosition.
            MSBGroup NewGrp = Instantiate(m_GroupModel).GetComponent<MSBGroup>();
            NewGrp.SetPanel(m_PanelItem);
            NewGrp.SetScale(m_PanelItem.GetItemSize());
            NewGrp.InitPosition(Mathf.RoundToInt(Pij.x), Mathf.RoundToInt(Pij.y));
            NewGrp.gameObject.SetActive(true);

            NewGrp.transform.parent = m_GroupDirectory;

            m_CurrentGroup = NewGrp;
            m_LGroup.Add(NewGrp);
        }

        private void ClearGroup(MSBGroup Grp)
        {
            // The current reference is dropped whenever any group is cleared, not only when the
            // cleared group is the current one.
            m_CurrentGroup = null;
            Destroy(Grp.gameObject);
            m_LGroup.Remove(Grp);
        }
        public void TestAllGroup()
        {
            int Cpt = 0;
            bool Test = true;
            // Each removal changes the list, so the scan breaks and restarts, ending after a pass
            // removes nothing. A group is removed when it is empty or when any of its cells lies
            // on an Invisible item.
            while (Test)
            {
                Test = false;
                for (int i = 0; i < m_LGroup.Count; i++)
                {
                    if (m_LGroup[i].IsOnEmptySlot() ||
                        m_LGroup[i].GetNb() == 0)
                    {
                        ClearGroup(m_LGroup[i]);
                        Test = true;
                        Cpt++;
                        break;
                    }
                }
            }

            if (Cpt > 0)
            {
                RewriteAllGroupInfo();
            }
        }

        public bool IsInOneGroup(Vector2 Pij)
        {
            MSBP2Mgr.P2 Pgp = new MSBP2Mgr.P2(Mathf.RoundToInt(Pij.x), Mathf.RoundToInt(Pij.y));
            for (int i = 0; i < m_LGroup.Count; i++)
            {
                if (m_LGroup[i].PgpIsInList(Pgp))
                    return true;
            }
            return false;
        }

        public void Clear(Vector2 Pij)
        {
            MSBP2Mgr.P2 Pgp = new MSBP2Mgr.P2(Mathf.RoundToInt(Pij.x), Mathf.RoundToInt(Pij.y));
            for (int i = 0; i < m_LGroup.Count; i++)
            {
                // Removing a cell can leave a group empty; that group stays until TestAllGroup
                // runs.
                if (m_LGroup[i].PgpIsInList(Pgp))
                    m_LGroup[i].RemovePnt(Pgp);
            }
        }


        public void TryExtendCurrentGroup(Vector2 Pij)
        {
            if (m_CurrentGroup == null)
                return;
            // A cell is refused when there is no current group, when its item is Invisible, or
            // when any group, the current one included, already holds it.
            if (m_PanelItem.GetItem(Pij).GetState() == MSBItem.State.Invisible)
                return;
            if (IsInOneGroup(Pij))
                return;
            m_CurrentGroup.ExtendPosition(Pij);
        }


        public void ClearAllGroup()
        {
            while (m_LGroup.Count > 0)
            {
                ClearGroup(m_LGroup[0]);
            }
            m_LGroup.Clear();

            m_TextGroup_TotalInGroup.Clear();
            m_TextGroup_TotalInGroup.StartMove("0");
            m_TextGroup_Groups.Clear();
        }

        public int CountInGroup()
        {
            int Sum = 0;
            for (int i = 0; i < m_LGroup.Count; i++)
            {
                Sum += m_LGroup[i].GetNb();
            }
            return Sum;
        }

        private int CountAllGroupSum()
        {
            int Sum = 0;
            for (int i = 0; i < m_LGroup.Count; i++)
            {
                Sum += m_LGroup[i].GetNb();
            }
            return Sum;
        }

        public void ShowInfo()
        {
            if (m_CurrentGroup == null)
                return;

            // The width * height line is shown only for a rectangular group.
            if (m_CurrentGroup.ComputeIsARect())
                m_TextGroup_Groups.StartMove(m_CurrentGroup.GetTextPanelGroups());

            // Counts the cells in all other groups, e.g. 5 elsewhere plus 3 in the current group
            // gives "5 + 3 = 8".
            int Precval = CountAllGroupSum() - m_CurrentGroup.GetNb();
            m_TextGroup_TotalInGroup.StartMove(m_CurrentGroup.GetTextPanelTotalInGroups(Precval));
        }

        public void RewriteAllGroupInfo()
        {
            m_TextGroup_TotalInGroup.Clear();
            m_TextGroup_Groups.Clear();

            // Rebuilt from scratch as a "0" line, then each group's size and running total; e.g.
            // groups of 2 and 3 give "0 + 2 = 2" and "2 + 3 = 5". Unlike ShowInfo, every group's
            // size is listed whether it is rectangular or not.
            m_TextGroup_TotalInGroup.StartMove("0");
            m_TextGroup_TotalInGroup.EndMove();

            int NbTotInGroup = 0;
            for (int i = 0; i < m_LGroup.Count; i++)
            {
                m_TextGroup_Groups.StartMove(m_LGroup[i].GetTextPanelGroups());
                m_TextGroup_Groups.EndMove();

                m_TextGroup_TotalInGroup.StartMove(m_LGroup[i].GetTextPanelTotalInGroups(NbTotInGroup));
                m_TextGroup_TotalInGroup.EndMove();

                NbTotInGroup += m_LGroup[i].GetNb();
            }
        }

    }
}
