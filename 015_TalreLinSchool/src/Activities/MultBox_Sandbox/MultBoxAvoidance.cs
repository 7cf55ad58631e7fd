using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.MultBox_Sandbox {
    /// <summary>
    /// Pushes free bars in the same area apart each frame so they do not overlap.
    /// </summary>
    public class MultBoxAvoidance {
        private MultBoxMachine m_Machine;

        public MultBoxAvoidance(MultBoxMachine _Machine) {
            m_Machine = _Machine;
        }
        
        public void Update() {
            List<MultBoxMovement> lMovements = m_Machine.GetLMultBoxMovement();

            List<Vector2> lPosDelta = new List<Vector2>(lMovements.Count);

            for (int its = 0; its < lMovements.Count; its++) {
                lPosDelta.Add(Vector2.zero);

                MultBoxMovement tMovement = lMovements[its];
             
                // - La barre est dans un stack
                // - Pas de calcul de m_CurrentArea
                if (tMovement.m_Stack.IsInStack() || tMovement.m_CurrentArea == MultBoxMachine.Area.Unknown) {
                    continue;
                }
                // Si la barre est dans une case
                // => Pas d'evitement, elle doit saturer la case
                if (tMovement.m_CurrentArea == MultBoxMachine.Area.OnCenter && tMovement.GetValue() == 1) {
                    continue;
                }

                // Calcul de difference
                // Optimisable car fait 2x par couple possible de cases
                Vector2 lCurrPosDelta = new Vector2(0.0f, 0.0f);

                // Scales the push force; totals below one tenth of this value are dropped to stop
                // endless jitter.
                float kMinDist = 0.05f;

                for (int itj = 0; itj < lMovements.Count; itj++) {
                    // Chercher la derniere barres qui n'est pas dans un stack et
                    // qui a le meme m_CurrentArea que nous
                    if (itj == its) {
                        continue;
                    }
                    MultBoxMovement tMvtTmp = lMovements[itj];
                
                    if (tMvtTmp.m_Stack.IsInStack() || tMvtTmp.m_CurrentArea != tMovement.m_CurrentArea) {
                        continue;
                    }

                    // Si on est dans l'area du centre, il faut que les compartiments soient identiques
                    if (tMvtTmp.m_CurrentArea == MultBoxMachine.Area.OnCenter &&
                        tMvtTmp.m_CurrentCompartment != tMovement.m_CurrentCompartment) {
                        continue;
                    }
                
                    float tDistance = Vector2.Distance(tMvtTmp.transform.position, tMovement.transform.position);
                    float kNearDist = 1.5f;
                    // Bars at exactly the same place have no direction to push, so a small random
                    // offset separates them.
                    if (tDistance == 0) {
                        // On se fled deux sur le menm objet
                        lCurrPosDelta += new Vector2(
                            Random.Range(-kMinDist, kMinDist), Random.Range(-kMinDist, kMinDist));
                    }

                    else if (tDistance < kNearDist) {
                        // Calcul de direction
                        Vector2 tToVector = tMovement.transform.position - tMvtTmp.transform.position;
                        // Small random rotation keeps bars pushed along one line from staying
                        // aligned.
                        tToVector = VectorUtil.Rotate(tToVector, Random.Range(-0.1f, 0.1f));

                        // Force en fonction de la distance
                        lCurrPosDelta += (tToVector / tDistance) * (kNearDist - tDistance) * kMinDist;
                    }
                }
            
                if (lCurrPosDelta.magnitude > (kMinDist / 10)) {
                    lPosDelta[its] = lCurrPosDelta;
                }
            }

            // All deltas are computed before any bar moves, so every bar sees the same positions
            // in one frame.
            for (int its = 0; its < lMovements.Count; its++) {
                // Bars moving to a target position are not pushed.
                if (lMovements[its].m_UseTargetPosition == false) {
                    Vector3 tNewPos = lMovements[its].transform.position;
                    tNewPos += new Vector3(lPosDelta[its].x, lPosDelta[its].y, 0);
                    lMovements[its].ComputeCurrentCompartment();
                    lMovements[its].transform.position =
                        m_Machine.NearestPointInside(tNewPos,
                            lMovements[its].m_CurrentArea,
                            lMovements[its].m_CurrentCompartment);
                }
            }
        }
    }
}
