/*
 * Shows a hand holding up 0 to 5 fingers by swapping the renderer's texture from m_LTex and
 * recomputing the texture scale, in play and in the editor. SetValue either applies a value at
 * once or queues a step-by-step animation on the hand's own action manager, one finger per m_Frame
 * seconds, followed by an optional callback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.CountFingers_Quiz
{
    [ExecuteInEditMode]
    public class Hand : MonoBehaviour
    {
        public ScaleTexture m_ScTex;
        public Renderer m_HandRnd;
        [Range(0, 5)]   public int m_Value;
        public List<Texture2D> m_LTex = new List<Texture2D>();

        private readonly ActionMgr m_ActMgr = new ActionMgr();
        public float m_Frame = 0.025f;

        private void Awake()
        {
            m_ActMgr.Start();
        }

        private void Update()
        {
            m_ActMgr.Update();
            // Recomputing every frame keeps the texture in sync with m_Value, including inspector
            // edits in edit mode.
            Compute(m_Value);
        }

        private void Compute(int _value)
        {
            // The clamp keeps the index in 0..5, so m_LTex needs at least six textures.
            m_Value = Mathf.Clamp(_value, 0, 5);
            m_HandRnd.GetMat().mainTexture =  m_LTex[m_Value];
            m_ScTex.Compute();
        }

        private ActionBase SetValue_LL(int _value)
        {
            ActionSerie ActSer = new ActionSerie();
            int v1 = m_Value,
                v2 = Mathf.Clamp(_value, 0, 5);

            int v = Mathf.Abs(v1 - v2);
            // The v + 1 steps include the start value. Going from 1 to 4 shows 1, 2, 3 and 4, each
            // after a wait of m_Frame.
            for (int i = 0; i < v + 1; ++i)
            {
                int valueLcl = v1 + i * (int)Mathf.Sign(v2 - v1);

                ActSer.AddAction(new ActionWait(m_Frame));
                ActSer.AddAction(() => { Compute(valueLcl); });
            }
            return ActSer;
        }

        public void SetValue(int _value, bool _instantly = false, System.Action _onEnd = null)
        {
            // Clearing drops any unfinished animation so that a new value does not interleave with
            // the old one.
            m_ActMgr.Clear();
            if (!_instantly)
            {
                ActionSerie ActSer = new ActionSerie();
                {
                    ActSer.AddAction(SetValue_LL(_value));
                    if (_onEnd != null)
                        ActSer.AddAction(_onEnd);
                }
                m_ActMgr.Add(ActSer);
            }
            else
            {
                Compute(_value);
                if (_onEnd != null)
                    _onEnd();
            }
        }
    }
}
