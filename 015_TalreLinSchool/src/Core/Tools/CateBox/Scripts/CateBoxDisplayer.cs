/*
 * CateBoxDisplayer shows the contents of one CateBox at a time. Registered boxes call OpenBox on
 * click-up. The box's objects are moved under m_Root and packed, and a strip of tag icons is
 * built. The root then animates from the box's touch point to full size while the dark backdrop
 * fades in. CloseBox plays the reverse animation, then Close_LL gives the objects back to the
 * box's RootBox and unsubscribes from its tag refresh. m_CurrentCtBx is the shared state: non-null
 * only between OpenBox and the end of the closing animation.
 */
using TalreLin.School.Core.Tools.Card.Scripts;
using TalreLin.School.Core.TagIcons;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.CateBox.Scripts
{
    public class CateBoxDisplayer : MonoBehaviour
    {
        /// <summary>
        /// The box being shown; while it is non-null, OpenBox ignores further requests.
        /// </summary>
        private CateBox m_CurrentCtBx;
        private bool m_IsOpen;

        [SerializeField] private BoxCollider m_BxCPack;
        [SerializeField] private GameObject m_Root;
        [SerializeField] private Renderer m_RndBack;

        [SerializeField] private BoxCollider m_CartoucheCol;
        [SerializeField] private Touchable m_TchClose;
        [Inject] private TagIconBundle m_TgBk;

        private ActionMgr m_ActMgr = new ActionMgr();

        private void Awake()
        {
            m_ActMgr.Start();
            // Touching the close control starts the closing animation.
            m_TchClose.m_TouchDown += CloseBox;
        }

        void Update()
        {
            m_ActMgr.Update();
            // Editor-only shortcut: B repacks the shown objects at a z one less than the root's.
            if (Application.isEditor && Input.GetKeyDown(KeyCode.B))
            {
                List<GameObject> lGo = m_CurrentCtBx.LGoInBox;
                new Packer(m_BxCPack) { m_IterationNbr = 10, m_AllowFill = false, m_SclCol = 1.2f, m_ZPos = m_Root.transform.position.z - 1 }.Pack(lGo);
            }
        }

        public bool IsOpen { get { return m_IsOpen; } }

        /// <summary>
        /// The objects are put back to scale one because ActDropIn left them at scale zero.
        /// </summary>
        private void Open_LL()
        {
            Open_LLL(true);
            List<GameObject> lGo = m_CurrentCtBx.LGoInBox;
            for (int i = 0; i < lGo.Count; i++)
            {
                lGo[i].transform.parent = m_Root.transform;
                lGo[i].transform.localScale = Vector3.one;
            }
            new Packer(m_BxCPack) { m_IterationNbr = 10, m_AllowFill = false, m_SclCol = 1.2f, m_ZPos = 0 }.Pack(lGo);

            ComputeCartouche(m_CurrentCtBx.LTags);

            // The root starts at zero scale on the box's touch point, with z flattened to 0, so
            // the opening animation grows out of the box.
            m_Root.transform.localScale = Vector3.zero;
            Vector3 posToTouchPos = transform.InverseTransformPoint(m_CurrentCtBx.m_Tch.transform.position);
            posToTouchPos.z = 0;
            
            m_Root.transform.localPosition = posToTouchPos;
            SetBackAlpha(0);
            // Clearing first drops any animation still running, such as an unfinished close.
            m_ActMgr.Clear();
            m_ActMgr.Add(ActOpenBox());
        }

        private void RefreshTags(CateBox _box)
        {
            ComputeCartouche(_box.LTags);
        }

        /// <summary>
        /// Runs at the end of the closing series, after the shrink animation.
        /// </summary>
        private void Close_LL()
        {
            List<GameObject> lGo = m_CurrentCtBx.LGoInBox;
            for (int i = 0; i < lGo.Count; i++)
            {
                lGo[i].transform.parent = m_CurrentCtBx.RootBox.transform;
            }
            m_Root.transform.localScale = Vector3.one;
            Open_LLL(false);
            m_CurrentCtBx.m_OnRefreshTags -= RefreshTags;
            m_CurrentCtBx = null;
        }

        /// <summary>
        /// Keeps the box contents, root, open flag and close control visible or hidden together.
        /// </summary>
        private void Open_LLL(bool _value)
        {
            m_CurrentCtBx.ShowContent(_value);
            m_Root.SetActive(_value);
            m_IsOpen = _value;
            m_TchClose.gameObject.SetActive(_value);
        }

        public void OpenBox(CateBox _box)
        {
            if (m_CurrentCtBx == null)
            {
                m_CurrentCtBx = _box;
                m_CurrentCtBx.m_OnRefreshTags += RefreshTags;
                Open_LL();
            }
        }

        /// <summary>
        /// The start values are read when the series is built, so a close begun mid-opening
        /// animates from wherever the root is at that moment.
        /// </summary>
        public void CloseBox()
        {

            ActionSerie actS = new ActionSerie();
            actS.AddAction(ActCloseBox());
            actS.AddAction(Close_LL);

            m_ActMgr.Clear();
            m_ActMgr.Add(actS);
        }

        /// <summary>
        /// Accepts any object whose hierarchy holds a CateBox, as found by GetComponentRecu.
        /// </summary>
        public void RegisterBox_LL(GameObject _box)
        {
            CateBox ctBx = _box.GetComponentRecu<CateBox>();
            if (ctBx != null)
            {
                RegisterBox_LL(ctBx);
            }
        }

        public void RegisterBox_LL(CateBox _box)
        {
            Touchable tch = _box.gameObject.GetComponentRecu<Touchable>();
            if (tch != null)
            {
                tch.AddClickedUp<CateBox>(OpenBox);
            }
        }


        private ActionBase ActOpenBox()
        {
            Vector3 endScl = Vector3.one;
            Vector3 endPos = Vector3.zero;
            float endAlpha = 0.25f;
            return ActScaleBox_LL(endScl, endPos, endAlpha);
        }

        private ActionBase ActCloseBox()
        {
            Vector3 endScl = Vector3.zero;
            Vector3 endPos = transform.InverseTransformPoint(m_CurrentCtBx.m_Tch.transform.position);
            endPos.z = 0;
            float endAlpha = 0;
            return ActScaleBox_LL(endScl, endPos, endAlpha);
        }

        /// <summary>
        /// The three tweens run in parallel over a time scaled by the change in scale. Opening from
        /// zero to one covers a distance of √3 ≈ 1.73, so it takes about 0.43 s. A scale that is
        /// already at its target gives a duration of 0.
        /// </summary>
        private ActionBase ActScaleBox_LL(Vector3 _endScl, Vector3 _endPos, float _endAlpha)
        {
            ActionSerie actS = new ActionSerie();


            Vector3 startScl = m_Root.transform.localScale;
            Vector3 startPos = m_Root.transform.localPosition;
            float startAlpha = GetBackAlpha();
            // A factor of 0.25 seconds per unit of scale distance.
            float duration = Vector3.Distance(startScl, _endScl) * 0.25f;
            ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, startScl, _endScl, duration);
            ActIntScl.m_UpdateValue += delegate ()
            {
                m_Root.transform.localScale = ActIntScl.GetValue();
            };

            ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, startPos, _endPos, duration);
            ActIntPos.m_UpdateValue += delegate ()
            {
                m_Root.transform.localPosition = ActIntPos.GetValue();
            };

            ActionInterpolate ActIntAlpha = new ActionInterpolate(VALROVIA.Core.Math.Ease.QuadOut, startAlpha, _endAlpha, duration);
            ActIntAlpha.m_UpdateValue += delegate ()
            {
                SetBackAlpha(ActIntAlpha.GetValue());
            };


            ActionParallel actP = new ActionParallel();
            actP.AddAction(ActIntScl);
            actP.AddAction(ActIntPos);
            actP.AddAction(ActIntAlpha);

            actS.AddAction(actP);

            return actS;
        }



        /// <summary>
        /// The backdrop is always black; only the alpha of its "_TintColor" changes.
        /// </summary>
        private void SetBackAlpha(float _v)
        {
            Color curColor = Color.black;
            curColor.a = _v;
            m_RndBack.GetMat().SetColor("_TintColor", curColor);
        }

        /// <summary>
        /// Reads the current alpha so that each animation starts from the backdrop's present value.
        /// </summary>
        private float GetBackAlpha()
        {
            return m_RndBack.GetMat().GetColor("_TintColor").a;
        }

        /// <summary>
        /// Icons are laid out 1.1 units apart along x, so the third icon (i = 2) sits at x 2.2. The
        /// whole strip is then fitted to m_CartoucheCol by Pack_LL. A tag for which CreateTag
        /// returns null leaves its slot empty.
        /// </summary>
        private void ComputeCartouche(List<string> _lTag){
            m_CartoucheCol.gameObject.ClearAllChild();
            GameObject goCartouche = new GameObject("Cartouche");
            for (int i = 0; i < _lTag.Count; i++)
            {
                GameObject go = m_TgBk.CreateTag(_lTag[i]);
                if (go != null)
                {
                    go.transform.parent = goCartouche.transform;
                    go.transform.localPosition = Vector3.zero + new Vector3(i + i * 0.1f, 0, 0);
                    go.transform.localScale = Vector3.one;
                }
            }
            goCartouche.transform.parent = m_CartoucheCol.transform;
            new Packer(m_CartoucheCol).Pack_LL(goCartouche);
        }
    }
}
