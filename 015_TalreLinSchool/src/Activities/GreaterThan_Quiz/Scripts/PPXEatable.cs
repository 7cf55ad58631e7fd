/*
 * Makes an object vanish when a beating PacPix enters its trigger. OnTriggerEnter checks the
 * collider. Disapear then fires the m_OnEated callback, queues a shrink-then-destroy sequence on
 * the object's own ActionMgr and marks the object eaten. The ActionMgr is started in Awake and
 * ticked in Update, and that ticking is what plays the sequence.
 */
using System;
using TalreLin.School.Core.Tools.SignGLE;
using TalreLin.School.Core.Utilities;
using UnityEngine;
using UnityEngine.UI;


namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts
{
    public class PPXEatable: MonoBehaviour
    {
        private ActionMgr m_ActMgr = new ActionMgr();

        public bool m_Eated = false;
        public Action m_OnEated = null; 

        void Awake()
        {
            m_ActMgr.Start();
        }

        // Update is called once per frame
        void Update()
        {
            m_ActMgr.Update();
        }

        void Disapear()
        {
            if (m_OnEated != null)
            {
                m_OnEated();
            }

            m_ActMgr.Add(Disapear_LL());

            m_Eated = true;
        }
        
        ActionBase Disapear_LL()
        {
            ActionSerie ActCollide = new ActionSerie();
            
            // Scales from the current local scale to zero over 0.4 s with a cubic in-out ease.
            // ActDestroy is added to the series after this step.
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.CubicInOut, transform.localScale, Vector3.zero, 0.4f);
            ActInt.m_UpdateValue += delegate() { this.transform.localScale = ActInt.GetValue(); };
            
            ActionDelegate ActDestroy = new ActionDelegate();
            ActDestroy.StartActionEvent += delegate() { Destroy(this.gameObject); };
            
            ActCollide.AddAction(ActInt);
            ActCollide.AddAction(ActDestroy);
            
            return ActCollide;
        }

        /// <summary>
        /// m_Eated makes the object react at most once, even though it is only destroyed after the
        /// 0.4 s shrink.
        /// </summary>
        void OnTriggerEnter(Collider _col)
        {
            if (m_Eated)
                return;

            if (_col.gameObject.IsTypeOf<PacPix>())
            {
                if (_col.gameObject.GetComponent<PacPix>().IsBeating)
                {
                    Disapear();
                }
            }
        }
    }
}
