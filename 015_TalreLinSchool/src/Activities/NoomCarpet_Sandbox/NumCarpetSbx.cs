/*
 * Sandbox controller that sets camera zoom bounds and a touch collider at start, and passes the
 * config's MaxAtOnce limit to the multi-pipe.
 */
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Activities;
using UnityEngine;
using TalreLin.School.Utilities.Zoom;
using TalreLin.School.Core.Tools.Pipes;

namespace TalreLin.School.Activities.NoomCarpet_Sandbox
{
    public class NumCarpetSbx : ActivitySandboxController<NumCarpetSandboxConfig>
    {
        /* Editor References */
        #region EDITOR REF

        [SerializeField]
        private float m_SizeCamMin = 30;
        [SerializeField]
        private BoxCollider m_BoxCol = null;
        [SerializeField]
        private TouchZoom m_CamZoomer = null;
        [SerializeField]
        private MultiPipeBase m_MultiPipe = null;

        #endregion




        protected override void StartInternal()
        {
            base.StartInternal();

            /* Compute Cam Zoom Values */
            m_CamZoomer.SetZoomBorn(m_SizeCamMin, 3);
            // The collider is 2 * m_SizeCamMin high and that height times the main camera aspect
            // wide, e.g. 60 by about 106.7 for 30 at 16:9.
            m_BoxCol.size = new Vector3(m_SizeCamMin * 2 * Camera.main.aspect, m_SizeCamMin * 2, 0.1F);
        }

        public override void ComputeConfig(NumCarpetSandboxConfig config)
        {
            base.ComputeConfig(config);

			// amount limit
			m_MultiPipe.SetMaxAtOnceValue(config.MaxAtOnce);
        }

    }


}
