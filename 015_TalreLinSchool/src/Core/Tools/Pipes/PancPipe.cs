/*
 * Shows a static preview of what an attached PipeVlb outputs, set inside a ValuableContainer at an
 * offset from the pipe. Start attaches the inspector pipe. Attaching subscribes to the pipe's
 * onConfigurated, so the preview is rebuilt whenever the pipe is reconfigured. LateUpdate
 * reapplies the offset each frame.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Pipes
{
    public class PancPipe : MonoBehaviour
    {

        [Inject]
        IInstantiator instantiator;

        public PipeVlb m_Pipe;
        public Vector3 m_Decal = Vector3.zero;

        public BoxCollider m_BxCol;
        public ValuableContainer m_vlbCtn;
        public int m_ForceValue = -1;
        [SerializeField]
        private GameObject m_ForcedVlb;

        public GameObject ForcedVlb { get { return m_ForcedVlb; } }

        private GameObject m_Preview;

        void Awake()
        {
            // Gives the container its collider in Awake, before Start places any preview.
            m_vlbCtn.m_BxCld = m_BxCol;
        }

        void Start()
        {
            if (m_Pipe != null)
                AttachToPipe(m_Pipe);
        }

        void AttachToPipe(PipeVlb _pipe)
        {
            m_Pipe = _pipe;

            // The offset is scaled by this object's local x and y scale, with z unchanged: (1, 2,
            // 0) with scale (2, 0.5, 1) gives (2, 1, 0).
            var decal = m_Decal;
            decal.x *= transform.localScale.x;
            decal.y *= transform.localScale.y;

            transform.position = m_Pipe.transform.position + decal;
            m_Pipe.onConfigurated += ComputePanc;
            ComputePanc();
        }

        /// <summary>
        /// Replaces any earlier preview with a new instance of the forced object, or of the pipe's
        /// output prefab when none is forced.
        /// </summary>
        void ComputePanc()
        {
            GameObject formToClone = m_ForcedVlb;
            if (formToClone == null)
                formToClone = m_Pipe.m_OutPutPrefab;
            if (m_Preview != null)
                Destroy(m_Preview);
            var go = instantiator.InstantiatePrefab(formToClone);
            m_Preview = go;
            if (go.GetComponent<Rigidbody>())
            {
                var rb = go.GetComponent<Rigidbody>();
                // Kinematic so that physics does not move the preview.
                rb.isKinematic = true;
            }
            go.DestroyAll<BoxCollider>();
            go.transform.position = m_vlbCtn.transform.position;
            var valueBase = go.GetComponent<ValuableBase>();
            if (valueBase != null)
            {
                // The pipe's ForceValue when non-zero, else 1; m_ForceValue overrides it unless it
                // is -1. For example, ForceValue 0 with m_ForceValue -1 gives 1.
                float val = (m_Pipe.ForceValue != 0) ? m_Pipe.ForceValue : 1f;
                if (m_ForceValue != -1)
                    val = m_ForceValue;
                valueBase.SetValue(val, 1000);
                m_vlbCtn.SetValuable(valueBase);
            }
            go.transform.parent = transform;
            var v = go.transform.localPosition;
            // Keeps the container's x and y and sets local z to -0.2 under this object.
            v.z = -0.2f;
            go.transform.localPosition = v;
        }

        void LateUpdate()
        {
            if (m_Pipe != null)
            {
                var decal = m_Decal;
                decal.x *= transform.localScale.x;
                decal.y *= transform.localScale.y;
                // Set as a local position each frame, while AttachToPipe set a world position from
                // the pipe.
                transform.localPosition = decal;
            }
        }

        public void ForceRepresentation(ValuableBase _valuable)
        {
            // Only stores the object; the preview changes at the next ComputePanc, such as when
            // the pipe raises onConfigurated.
            m_ForcedVlb = _valuable.gameObject;
        }

    }




}
