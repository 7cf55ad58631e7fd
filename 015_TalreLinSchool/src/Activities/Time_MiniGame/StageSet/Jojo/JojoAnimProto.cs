/*
 * Specialised prototypes that extend JojoAnimProto for particular scenes. Each one collects its
 * frame GameObjects by child name under m_AnimDirectory in PrepareFrameFromGameObject. PlayAnim
 * takes the current time, a start time and a period. It either adds motion on top of the base
 * playback (brush jitter, a second Zzz prototype, horizontal bike travel) or, for breakfast, picks
 * the frame itself.
 */
using UnityEngine;
using VALROVIA.Core.Math;

using System;

using TalreLin.School.Activities;

using TalreLin.School.Activities.Time_MiniGame.DateTime;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Jojo {
    public class JojoAnimProtoTeeth : JojoAnimProto {


        private GameObject  m_GOToothBrush;
        /// <summary>
        /// Local position recorded at preparation time. Each frame offsets from it rather than from
        /// the current position, so offsets never accumulate.
        /// </summary>
        private Vector3     m_InitialBrush;

        public JojoAnimProtoTeeth(string _AnimDirectory) : base(_AnimDirectory ) {
            
        }

        public override void PrepareFrameFromGameObject() {

            m_LFrame.Add(m_AnimDirectory.transform.Find("Juju-Teeth2").gameObject );
            m_LFrame.Add(m_AnimDirectory.transform.Find("Juju-Teeth3").gameObject );

            m_GOToothBrush = m_AnimDirectory.transform.Find("Juju-Teeth1").gameObject;

            m_InitialBrush = m_GOToothBrush.transform.localPosition;

        }

        public override void PlayAnim(ref Vector3 _Pos, System.DateTime _T, System.DateTime _TStart, float _Period) {

            base.PlayAnim(ref _Pos,_T, _TStart, _Period);

            float CurPeriod = DateTimeUtil.DifferenceInSameDay(_T, _TStart);

            m_GOToothBrush.SetActive(true);

            Vector3     CurBrushPos = m_GOToothBrush.transform.localPosition;

            // Sums of two cosines at different frequencies give an irregular back-and-forth of up
            // to ±0.04 on x and ±0.02 on y around the initial brush position, driven by the value
            // from DateTimeUtil.DifferenceInSameDay.
            CurBrushPos.x = m_InitialBrush.x + Mathf.Cos(CurPeriod * Mathf.PI * 4) * 0.02f + Mathf.Cos(CurPeriod * Mathf.PI * 3) * 0.02f;
            CurBrushPos.y = m_InitialBrush.y + Mathf.Cos(CurPeriod * Mathf.PI * 12) * 0.01f + Mathf.Cos(CurPeriod * Mathf.PI * 10) * 0.01f;

            m_GOToothBrush.transform.localPosition = CurBrushPos;
        }
        
    }

    public class JojoAnimProtoSleep : JojoAnimProto {


        private JojoAnimProto   m_AnimZzz;

        public JojoAnimProtoSleep(string _AnimDirectory) : base(_AnimDirectory) {
            
        }

        public override void PrepareFrameFromGameObject() {

            m_LFrame.Add(m_AnimDirectory.transform.Find("Juju-Sleep1").gameObject);
            m_LFrame.Add(m_AnimDirectory.transform.Find("Juju-Sleep2").gameObject);

            // Zzz is looked up as a sibling of the animation directory, under its parent, and
            // wrapped in a plain JojoAnimProto built from that GameObject.
            m_AnimZzz = new JojoAnimProto(m_AnimDirectory.transform.parent.Find("Zzz").gameObject);
        }

         public override void PlayAnim(ref Vector3 _Pos, System.DateTime _T, System.DateTime _TStart, float _Period) {
            // base.PlayAnim runs after the Zzz playback, so if both set _Pos, the value from
            // base.PlayAnim is the one kept.
            m_AnimZzz.PlayAnim(ref _Pos,_T, _TStart, _Period);
            base.PlayAnim(ref _Pos,_T, _TStart, _Period);
         }

         public override void SetVisible(bool _b) {
            // Visibility is forwarded to Zzz so both hide and show together.
            base.SetVisible(_b);
            m_AnimZzz.SetVisible(_b);

        }
        
    }

    public class JojoAnimProtoBreakfast : JojoAnimProto {

        public JojoAnimProtoBreakfast(string _AnimDirectory) : base(_AnimDirectory) {
            
        }

        public override void PrepareFrameFromGameObject() {

            m_LFrame.Add(m_AnimDirectory.transform.Find("Juju-Breakfast1").gameObject);
            m_LFrame.Add(m_AnimDirectory.transform.Find("Juju-Breakfast2").gameObject);
            m_LFrame.Add(m_AnimDirectory.transform.Find("Juju-Breakfast3").gameObject);
            m_LFrame.Add(m_AnimDirectory.transform.Find("Juju-Breakfast4").gameObject);


        }
        
         public override void PlayAnim(ref Vector3 _Pos, System.DateTime _T, System.DateTime _TStart, float _Period) {
            float CurPeriod = DateTimeUtil.TimeInsidePeriod(_T, _TStart, _Period);

            int CurFrame;
            for(int TestFrame = 0 ; TestFrame < m_LFrame.Count ; TestFrame++) {
                m_LFrame[TestFrame].gameObject.SetActive(false);
            }
            CurFrame = 0;
            // Below 0.2 the first two frames alternate: frame 0 below 0.05 and from 0.1 to 0.15,
            // frame 1 from 0.05 to 0.1 and from 0.15 to 0.2.
            if(CurPeriod < 0.2f) {
                if(CurPeriod < 0.05f) {
                    CurFrame = 0;
                }
                else if(CurPeriod >= 0.1f && CurPeriod  < 0.15f) {
                    
                    CurFrame = 0;
                }
                else {
                    CurFrame = 1;
                }
            }
            else {
                
                // 2 frame alternative
                int NumFrame = Mathf.FloorToInt(CurPeriod / 0.1f) % 2;

                // From 0.2 on, frames 2 and 3 alternate every 0.1. For example, 0.25 gives
                // floor(2.5)=2, which is even, so frame 2; 0.35 gives 3, which is odd, so frame 3.
                CurFrame = 2 + NumFrame;
             }
            m_LFrame[CurFrame].gameObject.SetActive(true);
            // This prototype does not call base.PlayAnim; it reports the chosen frame's world
            // position through _Pos.
            _Pos = m_LFrame[CurFrame].transform.position;
         }
    }

    public class JojoAnimProtoBike : JojoAnimProto {
        private readonly float XStart;
        private readonly float XEnd;
        private readonly float m_Period;

        public JojoAnimProtoBike(string _AnimDirectory, float _XStart, float _XEnd, float _Period) : base(_AnimDirectory) { 
            XStart = _XStart;
            XEnd = _XEnd;
            m_Period = _Period;
        }

        public override void PlayAnim(ref Vector3 _Pos, System.DateTime _T, System.DateTime _TStart, float _TLength) {
            // Frame playback uses the period given to the constructor, while the caller's _TLength
            // sets how far along the trip between XStart and XEnd the bike is.
            base.PlayAnim(ref _Pos,_T, _TStart, m_Period);

            float _x = Easing.QuadInOut(DateTimeUtil.TimeInsidePeriod(_T, _TStart, _TLength), XStart, XEnd, 1);

            Vector3     CurPos = m_AnimDirectory.transform.localPosition;

            CurPos.x = _x;

            for(int i = 0 ; i < m_LFrame.Count ; i++) {
                m_AnimDirectory.transform.localPosition = CurPos;
            }

            Vector3 _scale = Vector3.one;
            // Travel toward smaller x mirrors the directory on x; otherwise scale is reset to one,
            // which replaces any scale set in the scene.
            if (XStart > XEnd)
            {
                _scale.x = -1;
            }
            m_AnimDirectory.transform.localScale = _scale;
        }
    }

}
