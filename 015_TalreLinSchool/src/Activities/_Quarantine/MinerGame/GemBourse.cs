/*
 * Collects objects into a counter. AddGO adds the amount to the total at once, reparents the
 * object, then queues a four-step series on this component's own ActionMgr, which Start and Update
 * drive each frame. In the series, the object slides to this transform's origin and is destroyed
 * while the text shows the new total, then m_Root swells to twice its scale and settles back to
 * normal.
 */
using System;
using UnityEngine;

using TalreLin.School.Core;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class GemBourse : MonoBehaviour
    {
        
        [SerializeField]
        GameObject m_Root;
        [SerializeField]
        TextMesh m_TextM;
        int m_Value;
        ActionMgr m_ActMgr = new ActionMgr();
        public int Value { get { return m_Value; } }

        // Use this for initialization
        void Start()
        {
            m_ActMgr.Start();
            
        }
        
        
        // Update is called once per frame
        void Update()
        {
            m_ActMgr.Update();
        }

        public void AddGO(GameObject _go,int _value = 1)
        {
            m_Value+= _value;
            _go.transform.SetParent(this.transform);
            
            ActionSerie Act = new ActionSerie();
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadOut, _go.transform.localPosition, Vector3.zero, 0.5f);
            ActInt.m_UpdateValue += () => { _go.transform.localPosition = ActInt.GetValue(); };
            
            ActionDelegate ActD = new ActionDelegate();
            // The text is padded to three digits, so a total of 7 shows as 007; it is refreshed
            // here, after the slide ends, not at the moment m_Value changes.
            ActD.StartActionEvent += () => { Destroy(_go); m_TextM.text = m_Value.ToString("000"); };

            ActionInterpolateVec3 ActInt2 = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.BackIn, Vector3.one, Vector3.one * 2f, 0.75f);
            ActInt2.m_UpdateValue += () => { m_Root.transform.localScale = ActInt2.GetValue(); };


            ActionInterpolateVec3 ActInt3 = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadOut, Vector3.one * 2f, Vector3.one, 0.34f);
            ActInt3.m_UpdateValue += () => { m_Root.transform.localScale = ActInt3.GetValue(); };

            Act.AddAction(ActInt);
            Act.AddAction(ActD);
            Act.AddAction(ActInt2);
            Act.AddAction(ActInt3);
            
            m_ActMgr.Add(Act);
        }
        
    }
}
