/*
 * Drives the demo hand's tutorial gestures. Each public start method calls Clear on its ActionMgr
 * before adding a new action, and Update advances that manager every frame. A click gesture places
 * the hand at a point; a slice shows dotted-line markers across a Nums, runs ActionTutoSlice and
 * then hides them; an eat gesture runs ActionTutoEat between two Nums.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.Nums.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.Mega_Sandbox {
    public class DemoHandAnimator : MonoBehaviour {

        private ActionMgr m_ActionMgr = new ActionMgr();
        
        [SerializeField] private GameObject m_HandAnim;
        [SerializeField] private List <SpriteRenderer> m_LDotedLine;

        void Start() {
        }

        void Update() {
            m_ActionMgr.Update();
        }


        public void AddActionClic(Vector3 _Pos) {
            // Clearing first keeps a new gesture from being queued behind one already in the
            // manager.
            m_ActionMgr.Clear();
            ActionSerie aSerie = new ActionSerie();
            
            m_HandAnim.transform.position = _Pos;

            aSerie.AddAction(new ActionTutoAD(m_HandAnim, true));
            aSerie.AddAction(new ActionTutoClic(m_HandAnim));
            aSerie.AddAction(new ActionTutoAD(m_HandAnim, false));

            m_ActionMgr.Add(aSerie);
        }


        public void StartActionSlice(Nums _NumTarget) {
            m_ActionMgr.Clear();
            ActionSerie aSerie = new ActionSerie();

            ShowDotedLine(_NumTarget);
            
            ActionTutoSlice aTuto = new ActionTutoSlice(m_HandAnim, _NumTarget, 2, 1);
            ActionDelegate aDel = new ActionDelegate();
            // The delegate is added after the slice in the same series, so the markers are hidden
            // when the series reaches it.
            aDel.StartActionEvent += () => {
                HideDotedLine();
            };
            
            aSerie.AddAction(aTuto);
            aSerie.AddAction(aDel);
            
            m_ActionMgr.Add(aSerie);

        }

        private void ShowDotedLine(Nums _NumTarget) {

            float space = 2;
            for (int i = 0; i < m_LDotedLine.Count; i++) {
                GameObject go = m_LDotedLine[i].gameObject;
                go.transform.localScale = new Vector3(space, space, 1);
                // Markers are centred on the Nums and spaced 2 apart: with 5 markers, i = 0 gives
                // x = -4 and i = 4 gives x = 4. They sit at half the Value in height, the same
                // line the slice follows.
                go.transform.position = _NumTarget.transform.position + new Vector3((i - (m_LDotedLine.Count - 1) * 0.5f) * space, _NumTarget.Value * 0.5f, -0.1f);
                go.SetActive(true);
                

            }
            
            
        }

        public void HideDotedLine() {
            for (int i = 0; i < m_LDotedLine.Count; i++) {
                 m_LDotedLine[i].gameObject.SetActive(false);

            }
        }
        
        
        public void StartActionEat(Nums _Num1, Nums _Num2) {
            m_ActionMgr.Clear(); 
            
            ActionTutoEat aTuto = new ActionTutoEat(m_HandAnim, _Num1, _Num2, 2, 1);

            m_ActionMgr.Add(aTuto);
        }
        
    }
}
