/*
 * CateBox gathers tagged objects dropped on its TageableSpot and keeps a tag list that either
 * grows by union or narrows by intersection. The spot's m_OnCompute event calls DropIn. DropIn_LL
 * decides whether the object fits and rebuilds the tag icons. An accepted object is destroyed, or
 * kept with its colliders off, given a CategoBoxRemover and animated into the box. A rejected one
 * is animated and sent back out. Remove and RefreshTags rebuild the tags from the objects still
 * inside, so m_LGoInBox and m_LCurrentTags must stay in step. m_ActMgr runs every animation and is
 * started in Awake and advanced in Update.
 */
using TalreLin.School.Core.TagIcons;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;
using TalreLin.School.Core.Tools.CateBox.Scripts;

namespace TalreLin.School.Core.Tools.CateBox.Scripts
{
    public class CateBox : MonoBehaviour {
        [Inject]
        private IInstantiator instantiator;
        [SerializeField] private TageableSpot m_TgSpt;
        [SerializeField] private GameObject m_RootTag;
        [SerializeField] private BoxCollider m_BxPack;

        [SerializeField] private GameObject m_RootBox;
        [SerializeField] private CategoBoxRemover m_RemoverPrefab;

        [Inject] private TagIconBundle m_TgBk;

        public Touchable m_Tch;
        [SerializeField] private GameObject m_ActSpot;
        [SerializeField] private GameObject m_Explosion;

        /// <summary>
        /// The box's current tags; once filled, DropIn_LL tests each dropped object against this
        /// list.
        /// </summary>
        [SerializeField] private List<string> m_LCurrentTags = new List<string>();
        /// <summary>
        /// True merges each accepted object's tags into the list; false keeps only the tags shared
        /// with each accepted object.
        /// </summary>
        [SerializeField] private bool m_IsUnion = true;
        /// <summary>
        /// When true, accepted objects are destroyed and only their tags remain; when false, they
        /// are stored in m_LGoInBox and can be taken out again.
        /// </summary>
        public bool m_DestroyDropped = true;

        public Action<CateBox, GameObject> m_OnAddObject;
        public Action<CateBox, GameObject> m_OnRemoveObject;
        /// <summary>
        /// Raised after RefreshTags; CateBoxDisplayer listens here to redraw its tag strip while a
        /// box is open.
        /// </summary>
        public Action<CateBox> m_OnRefreshTags;
        [SerializeField] private GameObject m_Icone;
        public List<string> LTags { get { return m_LCurrentTags; } }
        public GameObject RootBox { get { return m_RootBox; } }
        public List<GameObject> LGoInBox { get { return m_LGoInBox; } }
        public bool IsUnion { get { return m_IsUnion; } }

        private List<GameObject> m_LTagIco = new List<GameObject>();
        /// <summary>
        /// Passed to the Packer by DropIn_LL; ComputeTagIco_LL empties it each time the icons are
        /// rebuilt.
        /// </summary>
        private Dictionary<GameObject, Vector3> m_DPos = new Dictionary<GameObject, Vector3>();
        /// <summary>
        /// Objects held in the box, in the order they were dropped; RefreshTags folds their tags in
        /// this order.
        /// </summary>
        private List<GameObject> m_LGoInBox = new List<GameObject>();
        private ActionMgr m_ActMgr = new ActionMgr();

        private void Awake()
        {
            // The manager must be started before DropIn queues any animation on it.
            m_ActMgr.Start();
            m_TgSpt.m_OnCompute += DropIn;
        }

        public void ShowIcon(bool _value) {
            if (m_Icone != null) {
                m_Icone.SetActive(_value);
            }
        }

        /// <summary>
        /// Only root-level objects are handled, and an object moved away by the reject animation is
        /// unparented again at its end, so it can be dropped again.
        /// </summary>
        private void DropIn(ITaggeable _tag) {
            if (_tag is Component) {
                Component cpt = _tag as Component;
                GameObject go = cpt.gameObject;
                if (go.transform.parent == null) {
                    bool can_drop = DropIn_LL(_tag);
                    // An object already in the box still has its tags merged by DropIn_LL but is
                    // not added a second time.
                    if (can_drop && m_LGoInBox.Contains(go) == false) {
                        ShowIcon(false);
                        if (m_DestroyDropped) {
                            GameObject.Destroy(cpt.gameObject);
                        } else {
                            // Colliders are turned off so the stored object cannot be touched or
                            // dropped again while it is inside the box.
                            List<BoxCollider> l_col = go.GetComponentsRecu<BoxCollider>();
                            for (int i = 0; i < l_col.Count; i++) {
                                l_col[i].enabled = false;
                            }
                            m_LGoInBox.Add(go);
                            m_ActMgr.Add(ActDropIn(go));
                            // The remover attaches itself to the object and calls Remove on this
                            // box when it is used.
                            instantiator.InstantiatePrefabForComponent<CategoBoxRemover>(m_RemoverPrefab).Init(go, this);
                        }
                    }
                    if (!can_drop)
                    {
                        m_ActMgr.Add(ActDropReject(go));
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the object fits, and updates the tags and icons only when it does.
        /// Example, with tags ["red","round"] and an object tagged ["round","small"]: union gives
        /// ["red","round","small"] and intersection gives ["round"]. An object tagged ["blue"]
        /// under intersection gives an empty list, so the box keeps its tags and returns false. An
        /// empty box takes the object's tags as they are.
        /// </summary>
        private bool DropIn_LL(ITaggeable _tag) {
            List<string> newList = new List<string>();
            bool allow_to_add = true;
            bool has_nec = false;
            if (m_LCurrentTags.Count > 0) { //if the cateBox has a list
                if (m_IsUnion) { // union
                    newList = m_LCurrentTags.Union(_tag.GetLTags()).ToList();
                    has_nec = true;
                } else { //intersec
                    newList = m_LCurrentTags.Intersect(_tag.GetLTags()).ToList();
                    has_nec = newList.Count > 0;
                    allow_to_add &= has_nec;
                    if (!has_nec) {
                        newList = m_LCurrentTags;
                    }
                }
            } else { //so no tags yet
                newList = _tag.GetLTags();
                has_nec = true;
            }
            if (allow_to_add) {
                // Distinct removes duplicate tags that an object's own list or the union could
                // carry in.
                m_LCurrentTags = newList.Distinct().ToList();

                ComputeTagIco_LL(m_LCurrentTags);
                PackIco(m_DPos);
            }
            return has_nec;
        }

        /// <summary>
        /// Replaces the tags outright, with no union or intersection test.
        /// </summary>
        public void SetTagList(List<string> _ltags) {
            Clear();
            m_LCurrentTags.AddRange(_ltags);

            ComputeTagIco_LL(m_LCurrentTags);
            PackIco();
        }

        /// <summary>
        /// Removes every old icon, then makes one icon per tag under m_RootTag; a tag for which
        /// CreateTag returns null gets no icon.
        /// </summary>
        private void ComputeTagIco_LL(List<string> _ltags) {
            m_RootTag.ClearAllChild();
            m_LTagIco.Clear();
            m_DPos.Clear();
            List<string> ltg = new List<string>();
            ltg.AddRange(_ltags);
            for (int i = 0; i < ltg.Count; i++) {
                GameObject go = m_TgBk.CreateTag(ltg[i]);
                if (go != null) {
                    go.transform.parent = m_RootTag.transform;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    m_LTagIco.Add(go);
                }
            }
        }

        private void PackIco(Dictionary<GameObject, Vector3> _dPos = null) {
            // Packs the icons inside m_BxPack at z -0.1 with 10 iterations.
            new Packer(m_BxPack) { m_ZPos = -0.1f, m_IterationNbr=10 }.Pack(m_LTagIco, _dPos);
        }

        /// <summary>
        /// Leaves the icon list empty; stored objects in m_LGoInBox are not touched.
        /// </summary>
        public void Clear() {
            m_LCurrentTags.Clear();
            m_RootTag.ClearAllChild();
            m_LTagIco.Clear();
            ComputeTagIco_LL(m_LCurrentTags);;
        }

        public void SetUnion(bool _union) {
            m_IsUnion = _union;
        }

        public void ShowContent(bool _value) {
            m_RootBox.SetActive(_value);
        }

        /// <summary>
        /// Undoes DropIn's storage step: colliders back on, detached to the scene root at z 0 and
        /// scale one. Removing the last object brings the icon back.
        /// </summary>
        public void Remove(GameObject _Go) {
            if (m_LGoInBox.Contains(_Go)) {
                List<BoxCollider> l_col = _Go.GetComponentsRecu<BoxCollider>();
                for (int i = 0; i < l_col.Count; i++) {
                    l_col[i].enabled = true;
                }
                _Go.transform.SetParent(null);
                Vector3 v = _Go.transform.position;
                v.z = 0;
                _Go.transform.position = v;
                _Go.transform.localScale = Vector3.one;
                m_LGoInBox.Remove(_Go);
                RefreshTags();

                if (m_LGoInBox.Count == 0) {
                    ShowIcon(true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the tags from the stored objects. With three objects A, B and C the fold is (A
        /// op B) op C, where op is union or intersection depending on m_IsUnion. With no objects
        /// the list is empty and the icons are cleared.
        /// </summary>
        public void RefreshTags() {
            List<string> tgL = new List<string>();
            if (m_LGoInBox.Count >= 2) {
                tgL = m_LGoInBox.Select(gameObject => gameObject.GetComponent<ITaggeable>()).Select(taggeable => taggeable.GetLTags()).Select(tagList => (IEnumerable<string>) tagList).Aggregate((a, b) => m_IsUnion ? a.Union(b) : a.Intersect(b)).ToList();
            }
            else if (m_LGoInBox.Count == 1)
            {
                tgL = m_LGoInBox[0].GetComponent<ITaggeable>().GetLTags();
            }
            
            SetTagList(tgL);

            if (m_OnRefreshTags != null) {
                m_OnRefreshTags(this);
            }
        }

        void Update() {
            m_ActMgr.Update();
            // Editor-only shortcut: K takes out the first stored object in the same way as Remove,
            // then rebuilds the tags.
            if (Application.isEditor && Input.GetKeyDown(KeyCode.K)) {
                for (int i = 0; i < 1; i++) {
                    List<BoxCollider> l_col = m_LGoInBox[i].GetComponentsRecu<BoxCollider>();
                    for (int j = 0; j < l_col.Count; j++) {
                        l_col[j].enabled = true;
                    }
                    m_LGoInBox[i].transform.SetParent(null);
                    Vector3 v = m_LGoInBox[i].transform.position;
                    v.z = 0;
                    m_LGoInBox[i].transform.position = v;
                    m_LGoInBox[i].transform.localScale = Vector3.one;
                    m_LGoInBox.RemoveAt(i);
                }
                RefreshTags();
            }
        }

        /// <summary>
        /// Three steps run in order: the object snaps to m_ActSpot, shrinks from scale 1 to 0 over
        /// 0.35 s, then moves under m_RootBox with a sound and an explosion at the spot. It stays
        /// at scale zero until CateBoxDisplayer sets its scale to one on opening.
        /// </summary>
        private ActionBase ActDropIn(GameObject _go) {
            ActionSerie act = new ActionSerie();
            ActionDelegate actSetParent = new ActionDelegate();
            actSetParent.StartActionEvent += delegate {
                _go.transform.parent = m_ActSpot.transform;
                _go.transform.localPosition = Vector3.zero;
            };
            ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.CubicInOut, Vector3.one, Vector3.zero, 0.35f);
            ActIntScl.m_UpdateValue += delegate () {
                _go.transform.localScale = ActIntScl.GetValue();
            };
            ActionDelegate actSetParent2 = new ActionDelegate();
            actSetParent2.StartActionEvent += delegate {
                _go.transform.parent = m_RootBox.transform;
                SoundMgr.PlaySoundOnCam("Sounds/chtonk2",0.5F);
                GameObject.Instantiate(m_Explosion, m_ActSpot.transform.position, m_Explosion.transform.rotation);
            };
            act.AddAction(actSetParent);
            act.AddAction(ActIntScl);
            act.AddAction(actSetParent2);
            return act;
        }

        /// <summary>
        /// The object shrinks at m_ActSpot, plays the reject sound, grows back to scale one over
        /// 0.35 s and is unparented, which leaves it at the spot's position.
        /// </summary>
        private ActionBase ActDropReject(GameObject _go)
        {
            ActionSerie act = new ActionSerie();
            ActionDelegate actSetParent = new ActionDelegate();
            actSetParent.StartActionEvent += delegate {
                _go.transform.parent = m_ActSpot.transform;
                _go.transform.localPosition = Vector3.zero;
            };
            ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.CubicInOut, Vector3.one, Vector3.zero, 0.35f);
            ActIntScl.m_UpdateValue += delegate () {
                _go.transform.localScale = ActIntScl.GetValue();
            };


            ActionDelegate actRejectSound = new ActionDelegate();
            actRejectSound.StartActionEvent += delegate {
                SoundMgr.PlaySoundOnCam("Sounds/puuu",0.5F);
            };

            ActionInterpolateVec3 ActIntScl2 = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadOut, Vector3.zero, Vector3.one, 0.35f);
            ActIntScl2.m_UpdateValue += delegate () {
                _go.transform.localScale = ActIntScl2.GetValue();
            };

            ActionDelegate actSetParent3 = new ActionDelegate();
            actSetParent3.StartActionEvent += delegate {
                _go.transform.parent = null;
            
            };
            act.AddAction(actSetParent);
            act.AddAction(ActIntScl);
            act.AddAction(actRejectSound);
            act.AddAction(ActIntScl2);
            act.AddAction(actSetParent3);
            return act;
        }
    }
}
