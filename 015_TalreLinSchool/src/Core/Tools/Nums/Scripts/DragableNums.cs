/*
 * Makes a Nums bar draggable and keeps two extra box colliders sized to the bar's value. Awake
 * subscribes ComputeCol_LL to the bar's value-change event, so each new value resizes both
 * colliders along the bar's axis. Awake also makes the bar's own collider and the two extra ones
 * ignore each other. The grid override lowers y by half a unit before snapping, and the bound
 * override keeps y one unit under its maximum. The touch-down override can clamp the drag offset
 * along the bar's axis, and drag starts can play a clip chosen from the bar's value.
 */
using System;
using TalreLin.School.Utilities;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    public class DragableNums : Dragable
    {
        [SerializeField] private Nums m_Nums;
        [SerializeField] private BoxCollider m_BxCol1;
        [SerializeField] private BoxCollider m_BxCol2;
        /// <summary>
        /// When true, OnTouchDown clamps m_Dst to the bar's length and zeroes the cross axis.
        /// </summary>
        [SerializeField] private bool m_RognageDst;
        /// <summary>
        /// Added only to the first collider's size, so the default trims 0.1 from its x and y.
        /// </summary>
        public Vector3 m_BorderCol = new Vector3(-0.1f, -0.1f, 0f);
        /// <summary>
        /// Awake reads this to decide whether PlaySound is attached to drag starts, and PlaySound
        /// reads it again on each call.
        /// </summary>
        [SerializeField] private bool m_PlaySound = true;

        /// <summary>
        /// Turning this off mutes PlaySound through its own check. Turning it on has no effect
        /// unless it was already on when Awake ran, because only Awake attaches the handler.
        /// </summary>
        public void SwitchPlaySound(bool playSound)
        {
            m_PlaySound = playSound;
        }
        
        private void Awake()
        {
            // Every value change now resizes the colliders until OnDestroy removes the handler.
            m_Nums.m_OnValueChange += ComputeCol_LL;

            // Each pair is ignored only when both colliders are assigned, so the bar's colliders
            // do not push against each other.
            if (m_BxCol1 != null && m_Nums.m_BxCol != null)
            {
                Physics.IgnoreCollision(m_BxCol1, m_Nums.m_BxCol);
            }
            if (m_BxCol2 != null && m_Nums.m_BxCol != null)
            {
                Physics.IgnoreCollision(m_BxCol2, m_Nums.m_BxCol);
            }
            if (m_BxCol2 != null && m_BxCol1 != null)
            {
                Physics.IgnoreCollision(m_BxCol2, m_BxCol1);
            }

            if (m_PlaySound)
            {
                m_DraggedStart += PlaySound;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_Nums.m_OnValueChange -= ComputeCol_LL;
            if (m_PlaySound)
            {
                m_DraggedStart -= PlaySound;
            }
        }
        
        /// <summary>
        /// A vertical bar runs along y and any other along x. Example: vertical, value 3, default
        /// border: collider 1 gets size (0.9, 2.9, 1) centred at (0, 1.5, 0), and collider 2 gets
        /// size (2, 4, 1) centred at (0, 1.5, 0.5), one unit larger on x and y and half a unit
        /// forward on z.
        /// </summary>
        private void ComputeCol_LL(int _value)
        {
            Vector3 v3Size = Vector3.zero;

            if (m_Nums.IsVertical)
            {
                v3Size = new Vector3(1.0f, _value, 1.0f) + m_BorderCol;
                if (m_BxCol1 != null)
                {
                    m_BxCol1.size = v3Size;
                    m_BxCol1.center = new Vector3(0, _value * 0.5f, 0);
                }

                // The second collider ignores the border and grows by a full unit on x and y
                // instead.
                v3Size = new Vector3(1.0f, _value, 1.0f);
                v3Size += new Vector3(1.0f, 1.0f, 0.0f);

                if (m_BxCol2 != null)
                {
                    m_BxCol2.size = v3Size;
                    m_BxCol2.center = new Vector3(0, v3Size.y * 0.5f - 0.5f, 0.5f);
                }
            }
            else
            {
                v3Size = new Vector3(_value, 1.0f, 1.0f) + m_BorderCol;
                if (m_BxCol1 != null)
                {
                    m_BxCol1.size = v3Size;
                    m_BxCol1.center = new Vector3(_value * 0.5f, 0, 0);
                }

                v3Size = new Vector3(_value, 1.0f, 1.0f);
                v3Size += new Vector3(1.0f, 1.0f, 0.0f);

                if (m_BxCol2 != null)
                {
                    m_BxCol2.size = v3Size;
                    m_BxCol2.center = new Vector3(v3Size.x * 0.5f - 0.5f, 0, 0.5f);
                }
            }
        }

        /// <summary>
        /// Rounding runs on the absolute value, and the result is the count from AppUtils.NbrV_LL
        /// times the grid step with the sign of _pos put back. _decal is added afterwards.
        /// </summary>
        protected override float Grid_LL(float _pos, float _grid, float _decal )
        {
            float fAbs = Mathf.Abs(_pos);
            Func<float, int> iRound;

            // Negatives floor their size and positives ceil it, so both round up; with the y offset of
            // GetPosGrided below this snaps y to the nearest step.
            if (_pos < 0)
            {
                iRound = Mathf.FloorToInt;
            }
            else
            {
                iRound = Mathf.CeilToInt;
            }

            float fVal = AppUtils.NbrV_LL(ref fAbs, _grid, iRound) * _grid * Mathf.Sign(_pos);

            if (_decal != 0.0f)
            {
                fVal += _decal;
            }
            
            return fVal;
        }

        /// <summary>
        /// An axis with a zero grid step passes through unchanged. x and y receive the negated
        /// m_GridDecal while z receives it as is.
        /// </summary>
        public override Vector3 GetPosGrided(Vector3 _pos)
        {
            Vector3 hVectPos = _pos;

            if (m_Grid.x != 0)
            {
                hVectPos.x = Grid_LL(_pos.x, m_Grid.x, -m_GridDecal.x);
            }

            if (m_Grid.y != 0)
            {
                hVectPos.y = Grid_LL(_pos.y -0.5f, m_Grid.y, -m_GridDecal.y);
            }

            if (m_Grid.z != 0)
            {
                hVectPos.z = Grid_LL(_pos.z, m_Grid.z, m_GridDecal.z);
            }

            return hVectPos;
        }

        /// <summary>
        /// Nothing is clamped when m_Born is the zero vector, and otherwise only the axes with a
        /// nonzero m_Born component are. With m_BornIsLocal and a parent, the point is clamped in
        /// parent space and then converted back to world space.
        /// </summary>
        public override Vector3 BornPos(Vector3 _pos)
        {
            Transform hT = GetTransform();
            Vector3 hVectPos = _pos;
            
            if (m_Born != Vector3.zero)
            {
                if (m_BornIsLocal && hT.parent != null)
                {
                    hVectPos = hT.parent.InverseTransformPoint(hVectPos);
                }

                hVectPos.x = (m_Born.x != 0.0f) ? Mathf.Clamp(hVectPos.x, m_BornMin.x, m_BornMax.x) : hVectPos.x;
                
                // The y upper bound sits one unit below m_BornMax.y, so bounds of 0 and 5 hold y
                // between 0 and 4.
                hVectPos.y = (m_Born.y != 0.0f) ? Mathf.Clamp(hVectPos.y, m_BornMin.y, m_BornMax.y - 1.0f) : hVectPos.y;
            
                hVectPos.z = (m_Born.z != 0.0f) ? Mathf.Clamp(hVectPos.z, m_BornMin.z, m_BornMax.z) : hVectPos.z;

                if (m_BornIsLocal && hT.parent != null)
                {
                    hVectPos = hT.parent.TransformPoint(hVectPos);
                }
            }

            return hVectPos;
        }

        public override void OnTouchDown()
        {
            base.OnTouchDown();

            // Clamps m_Dst as it stands after base.OnTouchDown. Example: vertical, Value 4: x
            // becomes 0 and y is held between -3.5 and -0.5.
            if (m_RognageDst)
            {
                if (m_Nums.IsVertical)
                {
                    m_Dst.x = 0.0f;
                    m_Dst.y = Mathf.Clamp(m_Dst.y, -m_Nums.Value + 0.5f, -0.5f);
                }
                else
                {
                    m_Dst.y = 0.0f;
                    m_Dst.x = Mathf.Clamp(m_Dst.x, -m_Nums.Value + 0.5f, -0.5f);
                }
            }
        }
        
        private void PlaySound()
        {
            if (m_PlaySound)
            {
                var iSndMaxIdx = new System.Collections.Generic.List<int>() { 9, 4, 4, 5, 3, 5, 6, 4, 8, 6 };

                // Folds the value into 1 to 10: 13 gives 3, 10 gives 10 and 20 gives 10. A value
                // of 0 gives 0, which the clamps below turn into 1 for the name and index 0 for
                // the list.
                int iVal = (m_Nums.IntValue - 1) % 10 + 1;

                // The list entry for the value is the highest variant number, and the +1 is needed
                // because Random.Range excludes its int upper bound. Example: value 3 gives "NOOM
                // 03_REAC " followed by 01 to 04.
                string sClipName = "NOOM " + Mathf.Clamp(iVal, 1, 10).ToString("00") + "_REAC " + UnityEngine.Random.Range(1, iSndMaxIdx[Mathf.Clamp(iVal - 1, 0, 9)] + 1).ToString("00");

                SoundMgr.PlaySoundOnCam("Sounds/" + sClipName, 0.25f);
            }
        }
    }
}
