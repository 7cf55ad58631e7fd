/*
 * Scales its object to cover an orthographic camera's view, once in Awake and again in each
 * LateUpdate when runtime filling is on. One mode stretches the object to the screen; the other
 * follows the aspect ratio of the material's texture.
 */
using UnityEngine;

namespace TalreLin.Transitions.NoomWall
{
    public class FillScreen : MonoBehaviour
    {
        public bool m_UseMainCam = true;
        public Camera m_Cam;
        public float m_Factor = 1.0f;
        public bool m_FillAtRuntime = false;
        public bool m_KeepRatio = false;
        Material m_Mat;

        void Awake()
        {
            Fill();
        }

        void LateUpdate()
        {
            if (m_FillAtRuntime)
            {
                Fill();
            }
        }

        public void Fill()
        {
            if (!m_KeepRatio)
            {
                FillScreen_LL();
            }
            else
            {
                FillScreenKeepRatio_LL();
            }
        }

        /// <summary>
        /// View height is twice the orthographic size, and width is that height times the aspect:
        /// size 5 and aspect 1.6 give 10 by 16 before m_Factor is applied.
        /// </summary>
        public void FillScreen_LL()
        {
            if (m_UseMainCam)
            {
                m_Cam = Camera.main;
            }

            Vector3 l_NewScale = Vector3.one;
            var l_ScreenSize = m_Cam.orthographicSize;

            l_NewScale.y = 2f * l_ScreenSize;
            l_NewScale.x = l_NewScale.y * m_Cam.aspect;

            l_NewScale *= m_Factor;
            l_NewScale.z = transform.localScale.z;
            // Dividing by the parent's world scale makes the object's world size match the view. A
            // parent x scale of 0 skips this step.
            if (transform.parent != null)
            {
                if (transform.parent.lossyScale.x != 0)
                {
                    l_NewScale.x = l_NewScale.x / transform.parent.lossyScale.x;
                    l_NewScale.y = l_NewScale.y / transform.parent.lossyScale.y;
                }
            }

            transform.localScale = l_NewScale;
        }

        public void FillScreenKeepRatio_LL()
        {
            if (m_UseMainCam)
            {
                m_Cam = Camera.main;
            }

            if (m_Mat == null)
            {
                m_Mat = GetComponent<Renderer>().material;
            }

            // Nothing changes while the material has no main texture.
            if (m_Mat.mainTexture != null)
            {
                Vector3 l_NewScale = Vector3.one;
                var l_ScreenSize = m_Cam.orthographicSize;
                // Width follows the texture: a 512 by 256 texture gives a ratio of 2, so an
                // orthographic size of 5 yields 10 high and 20 wide.
                var l_Ratio = (float)m_Mat.mainTexture.width / (float)m_Mat.mainTexture.height;
                l_NewScale.y = 2f * l_ScreenSize;
                l_NewScale.x = l_NewScale.y * l_Ratio;
                // On a portrait camera both axes shrink by the aspect squared; for example, an
                // aspect of 0.5 multiplies the scale by 0.25.
                if (m_Cam.aspect < 1f)
                {
                    var l_CamRatio = m_Cam.aspect * m_Cam.aspect;
                    l_NewScale *= l_CamRatio;
                }

                l_NewScale *= m_Factor;
                l_NewScale.z = transform.localScale.z;
                transform.localScale = l_NewScale;
            }
        }
    }
}
