/*
 * Renders a thumbnail of a multiplication-box scene built from three numbers. InitAchievement
 * shows the middle multiplier, places one number object per unit on each side, and shows covers or
 * pipes for hidden or empty slots. GetScreenShot renders the dedicated camera into its target
 * texture and copies the pixels into a new Texture2D, and ClearAllNums undoes the setup.
 * InitAndShoot runs these three in that order, so the scene is bare again between shots. A value
 * of -1 marks a slot as hidden.
 */
using TalreLin.School.Core.Valuables.Scripts;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.MultBox_Sandbox.Achievement
{
    public class AchievementMultBoxThumbnailGenerator : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_LeftCache;
        [SerializeField]
        private GameObject m_MiddleCache;
        [SerializeField]
        private GameObject m_RightCache;
        [SerializeField]
        private MultBoxImage m_MultBoxImage;
        [SerializeField]
        private GameObject m_PresentoirMultipier;

        [SerializeField]
        private Camera m_RenderCam;

        [SerializeField]
        private MultBoxMachine m_MultBoxMachine;

        [SerializeField]
        private GameObject m_NumOne;

        [SerializeField]
        private Transform m_OriLeft;
        [SerializeField]
        private Transform m_OriRight;

        [SerializeField]
        private GameObject m_PipeLeft;
        [SerializeField]
        private GameObject m_PipeRight;

    

        /// <summary>
        /// Number objects spawned by InitAchievement, kept so ClearAllNums can destroy them;
        /// entries build up across calls until they are cleared.
        /// </summary>
        private List<GameObject> m_LNums = new List<GameObject>();

        public Texture2D GetScreenShot()
        {
            // The render camera must have a target texture. ReadPixels copies from whichever
            // render texture is active, so that texture is made active before rendering and
            // reading.
            var renderTexture = m_RenderCam.targetTexture;
            RenderTexture.active = renderTexture;
            Texture2D renderImage =
                new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
            m_RenderCam.Render();
            renderImage.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0, false);
            // Apply uploads the pixels that were read, so the returned texture holds the rendered
            // image.
            renderImage.Apply();
			// Clears the main camera's target and the active render texture so that later
			// rendering is not redirected into this texture.
			Camera.main.targetTexture = null;
			RenderTexture.active = null;
            return renderImage;
        }


        public void InitAchievement(int middle, int left, int right)
        {
        
            if (middle != -1)
            {
                m_MultBoxImage.SetMultiplicator(middle);
                m_PresentoirMultipier.GetComponentInChildren<TextMesh>().text = middle.ToString();
            }
            else
            {
                m_MiddleCache.SetActive(true);
            }


            // The dice are sized for the larger of the two side counts; left 4 and right 7 size
            // them for 7.
            m_MultBoxMachine.m_MachineRight.UpdateSizeDice(Mathf.Max(left, right));

            if (left != -1)
            {
                // Each left object is positioned by its index from the left origin, spread
                // according to the total count for that side.
                for (int i = 0; i < left; i++)
                {
                    GameObject numOne = GameObject.Instantiate(m_NumOne);
                    numOne.transform.position = m_MultBoxMachine.m_MachineRight.PosOnRightSide(m_OriLeft.position, i, left);
                    m_LNums.Add(numOne);
                }
            }
            else
            {
                m_LeftCache.SetActive(true);
            }

            if (right != -1)
            {
                for (int i = 0; i < right; i++)
                {

                    GameObject numOne = GameObject.Instantiate(m_NumOne);
                    numOne.transform.position = m_MultBoxMachine.m_MachineRight.PosOnRightSide(m_OriRight.position, i, right);
                    m_LNums.Add(numOne);
                }
            }
            else
            {
                m_RightCache.SetActive(true);
            }

            // A side with 0 or -1 shows its pipe. -1 also shows that side's cover, while 0 shows
            // the pipe alone with no numbers.
            if(left == 0 || left == -1)
            {
                m_PipeLeft.SetActive(true);
            }
            if(right == 0 || right == -1)
            {
                m_PipeRight.SetActive(true);
            }
        }

        public void ClearAllNums()
        {
            for (int i = 0; i < m_LNums.Count; i++)
                DestroyImmediate(m_LNums[i]);
            m_LNums.Clear();
            // Hides every cover and pipe that InitAchievement may have shown, restoring the bare
            // scene.
            m_MiddleCache.SetActive(false);
            m_LeftCache.SetActive(false);
            m_RightCache.SetActive(false);
            m_PipeLeft.SetActive(false);
            m_PipeRight.SetActive(false);
        }


        public Texture2D InitAndShoot(int middle, int left, int right)
        {
            InitAchievement(middle, left, right);
            Texture2D finalRend = GetScreenShot();
            ClearAllNums();
            return finalRend;
        }
    }
}
