/*
 * Handles mouse or touch dragging of movements, with Update expected to run once per frame. A
 * press picks the nearest free movement within 0.9 units and starts its drag, each held frame
 * forwards the pointer position, and the release sends one last drag and then DragEnd. A release
 * within 0.5 seconds of the press counts as a tap, which also sends a touch down and splits the
 * valuable if it has a MultBoxExploseValuable.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Activities.MultBox_Sandbox
{
    public class MultBoxDrag
    {
        MultBoxMachine m_Machine;

        MultBoxMovement m_CurrentMove;

        int m_NbClic;
        float m_LastClicTime;

        public MultBoxDrag (MultBoxMachine _Machine)
        {
            m_Machine = _Machine;
        }

        public void Update()
        {

            if (Time.time > m_LastClicTime + 0.5f) { m_NbClic = 0; }
            
            // The screen pointer is converted to world space through the main camera, so a camera
            // tagged as main must exist.
            Vector3 _Pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            if (Input.GetButtonDown("Fire1")) {
                // On va chercher le valuable le plus proche, et lancer un drag sur celui -l
                m_CurrentMove = FindClosest(_Pos, 0.9f);
                m_LastClicTime = Time.time;

                if (m_CurrentMove != null) { m_CurrentMove.DragStart(m_CurrentMove.GetComponent<ValuableBase>()); }
            }
            else if (Input.GetButton("Fire1") && m_CurrentMove != null) {
                m_CurrentMove.Drag(_Pos, m_CurrentMove.GetComponent<ValuableBase>());    
            }
                     
            if (Input.GetButtonUp("Fire1") && m_CurrentMove != null)
            {
                // The release position is applied once more so the drop happens where the pointer
                // was let go.
                m_CurrentMove.Drag(_Pos, m_CurrentMove.GetComponent<ValuableBase>());

                // Pressed at 3.0 s and released at 3.4 s, this counts as a tap; released at 3.6 s,
                // it is only a drag.
                if (Time.time < m_LastClicTime + 0.5f)
                {
                    m_CurrentMove.DoTouchDown(m_CurrentMove.GetComponent<ValuableBase>());

                    MultBoxExploseValuable _Explode = m_CurrentMove.gameObject.GetComponentRecu<MultBoxExploseValuable>();
                    if (_Explode != null)
                    {
                        _Explode.Explose();
                    }
                }

                m_CurrentMove.DragEnd(m_CurrentMove.GetComponent<ValuableBase>());
            }
        }

        public MultBoxMovement FindClosest(Vector3 Pos, float DistMin)
        {
            List<MultBoxMovement> _LMM = m_Machine.GetLMultBoxMovement();
            MultBoxMovement _Result = null;

            // Only movements outside a stack are candidates, and DistMin shrinks to each new best
            // so the nearest one wins; distance is measured in x and y only.
            for (int i = 0; i < _LMM.Count; ++i)
            {
                if (!_LMM[i].m_Stack.IsInStack())
                {
                    Vector2 _AutrePos = _LMM[i].transform.position;
                    if (Vector2.Distance(Pos, _AutrePos) < DistMin) { _Result = _LMM[i]; DistMin = Vector2.Distance(Pos, _AutrePos); }
                }
            }

            int _Iteration = 0;
            while (_Result != null && _Result.m_Stack.IsInStack() && _Iteration++ < 100) { _Result = _Result.m_Stack.m_Parent.m_MBMovement; }

            return _Result;
        }
    }
}
