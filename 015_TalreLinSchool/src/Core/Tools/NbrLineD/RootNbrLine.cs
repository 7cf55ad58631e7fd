/*
 * Keeps the scrolling root of a number line within the camera view and passes its scroll offset to
 * a RendererAnchor. Each LateUpdate clamps local x and pins local y to 0.5. DragX records the
 * start position, moves, clamps, and then adds the actual shift to m_RA.m_Decal.x.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.NbrLineD
{
    public class RootNbrLine : MonoBehaviour
    {

        [SerializeField]
        private List<BoxCollider> m_LBxCol;

        [SerializeField]
        private RendererAnchor m_RA;

        [SerializeField]
        private NbrLine m_NbrLine;

        private Vector3 m_StartValue = Vector3.zero;

        #region DECLARE FCT

        #endregion

        // Use this for initialization
        void Start()
        {
            ComputeCo();
        }

        #region PUBLIC_FUNCTION

        public void ComputeCo()
        {
            // Makes each collider as wide as the camera view in this object's local units,
            // starting at x 0: orthographic size 5, aspect 1.6 and scale 1 give a width of 16 and
            // a centre of 8.
            for (int i = 0; i < m_LBxCol.Count; i++)
            {
                Vector3 BxColSize = m_LBxCol[i].size;
                BxColSize.x = Camera.main.orthographicSize * 2 * Camera.main.aspect / transform.lossyScale.x;
                float BxColCenter = Camera.main.orthographicSize * Camera.main.aspect / transform.lossyScale.x;

                m_LBxCol[i].size = BxColSize;
                m_LBxCol[i].center = new Vector3(BxColCenter, 0.5f, 0);
            }
        }

        void LateUpdate()
        {
            Drag();

            Vector3 pos = transform.localPosition;
            pos.y = 0.5f;
            transform.localPosition = pos;
        }

        void Drag()
        {
            Vector3 p = transform.localPosition;
            float halfWidth = Camera.main.orthographicSize * Camera.main.aspect / transform.lossyScale.x;
            // Allows x from -(Size() - halfWidth) to halfWidth: a Size of 110 with a halfWidth of
            // 8 gives -102 to 8.
            p.x = Mathf.Clamp(p.x, -(m_NbrLine.Size() - halfWidth), halfWidth);
            transform.localPosition = p;
        }

        public void DragX(float _value)
        {
            StartDrag();
            transform.position += new Vector3(_value, 0, 0);
            Drag();
            EndDrag();
        }

        public void StartDrag()
        {
            m_StartValue = transform.position;
        }

        public void EndDrag()
        {
            // Adds the distance moved since StartDrag, measured after clamping, so the decal
            // follows the real shift.
            m_RA.m_Decal.x -= m_StartValue.x - transform.position.x;
        }
        #endregion

        #region PRIVATE_FUNCTION


        #endregion
    }
}
