/*
 * Lets the player draw freehand strokes over the object by dragging on its Touchable. A drag start
 * clones m_LineModel into a new LineRenderer and starts a fresh point list. Each drag move or drag
 * end adds a point once the pointer has moved more than 0.1 world units. m_LPos holds only the
 * current stroke's points, the last entry of m_LLine is the stroke being drawn, and ClearAllLines
 * destroys every stroke.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.CountingShape_Quiz
{
    public class CountingShapeDrawLine : MonoBehaviour
    {
        [SerializeField]
        private LineRenderer m_LineModel;

        private Touchable m_Touchable;
        private Vector3 m_PrecedentPos;
        private List<LineRenderer> m_LLine = new List<LineRenderer>();
        private List<Vector3> m_LPos = new List<Vector3>();
        /// <summary>
        /// Cap on points kept per stroke, and the end of the position range filled in
        /// AddPosToCurrentLine.
        /// </summary>
        private readonly int m_MaxPointInLine = 100;

        #region Mono Behaviour

        void Start()
        {
            m_Touchable = gameObject.GetComponent<Touchable>();
            m_Touchable.m_DraggedStartTch += StartTouch;
            m_Touchable.m_DraggedTch += ContinueTouch;
            // Drag end reuses ContinueTouch, so the pointer's final position is added if it moved
            // far enough.
            m_Touchable.m_DraggedEndTch += ContinueTouch;
        }

        void Update()
        {
        }

        #endregion

        private void StartTouch(Touchable touch)
        {
            Vector3 p1 = touch.TouchMgr.MouseWorld();
            CreateNewLine();
            AddPosToCurrentLine(p1);
            // The first point is added with the z MouseWorld returns; the stored previous position
            // is set to z -2 so it matches later points in the distance test.
            p1.z = -2.0f;
            m_PrecedentPos = p1;
        }

        private void ContinueTouch(Touchable touch)
        {
            Vector3 p1 = touch.TouchMgr.MouseWorld();
            p1.z = -2.0f;
            // The 0.1 threshold skips tiny moves, which keeps short strokes from using up the
            // 100-point cap.
            if (Vector3.Distance(p1, m_PrecedentPos) > 0.1f)
            {
                AddPosToCurrentLine(p1);
                m_PrecedentPos = p1;
            }
        }

        private void CreateNewLine()
        {
            // Once 10 strokes exist, no line is created and m_LPos is not cleared, so later drags
            // keep extending the last stroke.
            if (m_LLine.Count >= 10)
            {
                return;
            }

            m_LPos.Clear();
            var newLine = Instantiate(m_LineModel.gameObject);
            m_LLine.Add(newLine.GetComponent<LineRenderer>());
        }

        private void AddPosToCurrentLine(Vector3 Pos)
        {
            if (m_LPos.Count < m_MaxPointInLine)
                m_LPos.Add(Pos);

            LineRenderer CurrentLine = m_LLine[m_LLine.Count - 1];
            // Fills every slot from the newest point's index up to the cap with this position, so
            // the unused tail collapses onto the latest point. Example: with 3 points, slots 2 to
            // 99 get Pos. At the cap, only slot 99 moves, so the stroke's end follows the pointer.
            for (int i = m_LPos.Count - 1; i < m_MaxPointInLine; i++)
            {
                CurrentLine.SetPosition(i, Pos);
            }

        }

        public void ClearAllLines()
        {
            for (int i = 0; i < m_LLine.Count; i++)
            {
                Destroy(m_LLine[i].gameObject);
            }
            m_LLine.Clear();
            m_LPos.Clear();
        }
    }
}
