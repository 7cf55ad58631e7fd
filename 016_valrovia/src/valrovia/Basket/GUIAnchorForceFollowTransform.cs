/*
 * Each frame, converts a followed object's world position to viewport coordinates with the
 * anchor's camera and writes it to the sibling GUIAnchor, keeping the anchor's current depth. Does
 * nothing while no object is set.
 */
using TALRETRA;
using TALRETRA.Utils;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using TalreLin;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace VALROVIA.Basket
{
    public class GUIAnchorForceFollowTransform : MonoBehaviour
    {
        public GameObject m_ToFollow;

        GUIAnchor m_Anchor;

        // Use this for initialization
        void Start()
        {
            m_Anchor = GetComponent<GUIAnchor>();
        }

        // Update is called once per frame
        void Update()
        {
            if (m_ToFollow == null)
                return;

            Vector3 pos = m_ToFollow.transform.position;
            pos = m_Anchor.m_Cam.WorldToViewportPoint(pos);
            pos.z = m_Anchor.m_ViewportPosition.z;
            m_Anchor.m_ViewportPosition = pos;
        }
    }
}
