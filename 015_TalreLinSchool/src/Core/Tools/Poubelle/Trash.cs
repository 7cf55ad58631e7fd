/*
 * Turns a touchable spot into a trash bin with two paths. On the first path, objects reported by
 * the GoSpot's compute event shrink into an anchor, drop off screen, and are destroyed once the
 * left mouse button is released. On the second, holding a touch on the bin shrinks its hole until
 * every registered object is destroyed at once. Touch down stamps the time, each touch-over frame
 * derives the hole scale from it, and touch up reopens the hole. All animations are queued on a
 * private ActionMgr that Update advances. Other components register objects for the hold-to-empty
 * path or block elements from the drop path.
 */
namespace TalreLin.School.Core.Tools.Poubelle
{
    using System.Collections.Generic;
    using UnityEngine;

    public class Trash : MonoBehaviour
    {
        [SerializeField] private TalreLin.School.Utilities.Touchables.GoSpot m_GoSpot;
        [SerializeField] private GameObject m_Explosion;
        [SerializeField] private AudioClip m_Sound;
        [SerializeField] private Renderer m_RndBckWhite;
        [SerializeField] private Renderer m_RndBckRed;
        /// <summary>
        /// Time.time of the last touch down; OnTouchOver measures the hold from it.
        /// </summary>
        private float m_TimeStamp;
        /// <summary>
        /// Set once DestroyAll runs so further touch-over frames stop rescaling the hole; cleared
        /// again on touch down and touch up.
        /// </summary>
        private bool m_Destroyed;
        [SerializeField] private Touchable m_Tch;
        public UnityEngine.Events.UnityEvent m_EvtDestroyAll;
        public UnityEngine.Events.UnityEvent m_EvtDestroy;
        public EventGO m_EvtDestroyGo;
        public bool m_DestroyImmediate;
        [SerializeField] private RendererAnchor m_RADst;
        public float m_Speed = 1;
        [SerializeField] private GameObject m_RootHole;
        /// <summary>
        /// Objects destroyed together by DestroyAll; RegisterGO keeps it free of duplicates.
        /// </summary>
        private List<GameObject> m_LGoToDestroy = new List<GameObject>();
        private ActionMgr m_ActMgr = new ActionMgr();
        /// <summary>
        /// True from the moment the hole reaches zero until the next touch up, which then skips
        /// restoring the red background alpha.
        /// </summary>
        private bool m_Opening;


        private void Start()
        {
            // Started before any touch or compute handler is hooked up that could queue actions on
            // it.
            this.m_ActMgr.Start();

            // Objects reported by the spot go down the per-object path in DestroyCpt; OnDestroy
            // removes these same handlers.
            this.m_GoSpot.m_OnCompute += this.DestroyCpt;
            // The white background starts invisible and the red one fully opaque, each tinted
            // through its own material.
            this.m_RndBckWhite.GetMat().SetFloat("_Alpha", 0f);
            this.m_RndBckWhite.GetMat().color = Color.white;
            this.m_RndBckRed.GetMat().SetFloat("_Alpha", 1f);
            this.m_RndBckRed.GetMat().color = Color.red;
            this.m_Tch.m_TouchOver += this.OnTouchOver;
            this.m_Tch.m_TouchDown += this.OnTouchDown;
            this.m_Tch.m_TouchUp += this.OnTouchUp;
        }
        private void OnDestroy()
        {
            this.m_ActMgr.Clear();

            this.m_GoSpot.m_OnCompute -= this.DestroyCpt;
            this.m_Tch.m_TouchOver -= this.OnTouchOver;
            this.m_Tch.m_TouchDown -= this.OnTouchDown;
            this.m_Tch.m_TouchUp -= this.OnTouchUp;
        }
        /// <summary>
        /// Elements listed here are ignored by DestroyCpt; BlockElements adds each at most once,
        /// UnlockElements removes one.
        /// </summary>
        List<MonoBehaviour> rejectedElements = new List<MonoBehaviour>();
        public void BlockElements(MonoBehaviour _element)
        {
            if (!this.rejectedElements.Contains(_element))
                this.rejectedElements.Add(_element);
        }
        public bool ContainsObjectToDestroy(GameObject _gameObject)
        {
            return this.m_LGoToDestroy.Contains(_gameObject);
        }
        public void UnlockElements(MonoBehaviour _element)
        {
            this.rejectedElements.Remove(_element);
        }


        private void OnTouchDown()
        {
            this.m_TimeStamp = Time.time;
            this.m_Destroyed = false;
        }
        private void OnTouchOver()
        {
            if (this.m_Destroyed == false)
            {
                // Hole scale falls linearly with hold time: with m_Speed 1 it is 0.6 after 0.4 s
                // and reaches 0 after 1 s, and a larger speed empties faster.
                float Scale = 1f - ((Time.time - this.m_TimeStamp) * this.m_Speed);
                Scale = Mathf.Clamp(Scale, 0f, 1f);
                this.m_RootHole.transform.localScale = Vector3.one * Scale;
                // The exact comparison works because Clamp returns exactly 0 once the raw value
                // goes negative.
                if (Scale == 0f)
                {
                    this.m_Opening = true;
                    // Reopening and emptying are queued side by side so the hole springs back
                    // while the registered objects are destroyed.
                    var ActParallOpenAndDestr = new ActionParallel();
                    ActParallOpenAndDestr.AddAction(this.OpenHole());
                    ActParallOpenAndDestr.AddAction(() =>
                    {
                        this.DestroyAll();
                    });
                    this.m_ActMgr.Add(ActParallOpenAndDestr);
                }
            }
        }
        /// <summary>
        /// Empties the bin at once: one explosion for the whole batch, then DestroyGO on each
        /// registered object, which fires m_EvtDestroyGo and m_EvtDestroy per object, and finally
        /// m_EvtDestroyAll and one more m_EvtDestroy. The list is cleared afterwards, so objects
        /// must be registered again before the next emptying.
        /// </summary>
        public void DestroyAll()
        {
            this.ShowExplosion();
            this.m_Destroyed = true;
            this.m_LGoToDestroy.Clean();
            this.m_LGoToDestroy.ApplyFunc(this.DestroyGO);
            this.m_LGoToDestroy.Clear();
            if (this.m_EvtDestroyAll != null)
            {
                this.m_EvtDestroyAll.Invoke();
            }
            if (this.m_EvtDestroy != null)
            {
                this.m_EvtDestroy.Invoke();
            }
        }
        /// <summary>
        /// Springs the hole back to full scale with an elastic ease; the duration is a quarter of
        /// the distance still to go, so from scale zero it is about 1.73 × 0.25 ≈ 0.43 s and from
        /// full scale it is 0.
        /// </summary>
        private ActionBase OpenHole()
        {
            ActionSerie ActOpenSerie = new ActionSerie();

            Vector3 Scl = this.m_RootHole.transform.localScale;
            float Duration = Vector3.Distance(Scl, Vector3.one) * 0.25f;
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.ElasticOut, Scl, Vector3.one, Duration, null);
            ActInt.m_UpdateValue += () => this.m_RootHole.transform.localScale = ActInt.GetValue();
            ActOpenSerie.AddAction(ActInt);

            return ActOpenSerie;
        }
        private void OnTouchUp()
        {
            // The red background alpha is restored only when the hold ended before the hole had
            // closed.
            if (!this.m_Opening)
            {
                this.m_RndBckRed.GetMat().SetFloat("_Alpha", 1f);
            }
            this.m_Destroyed = false;
            // A reopen is queued on every release, including right after an emptying that already
            // queued its own.
            this.m_ActMgr.Add(this.OpenHole());
            this.m_Opening = false;
        }
        /// <summary>
        /// Per-object path: unless the element is blocked, it is announced through m_EvtDestroyGo,
        /// tagged DoNotBounds, has DestroyAll&lt;Collider&gt; applied, is parented under the anchor
        /// and is handed to the shrink-and-remove sequence.
        /// </summary>
        private void DestroyCpt(MonoBehaviour _go)
        {
            if (this.rejectedElements.Contains(_go))
                return;
            if (this.m_EvtDestroyGo != null)
                this.m_EvtDestroyGo.Invoke(_go.gameObject);
            _go.gameObject.tag = "DoNotBounds";
            _go.gameObject.DestroyAll<Collider>();
            _go.transform.parent = this.m_RADst.transform;
            // The anchor is recomputed right after reparenting and again on every shrink step,
            // since its content changes.
            this.m_RADst.Compute();
            this.m_ActMgr.Add(this.ActDestroyGO(_go.gameObject));
        }
        public void ShowExplosion()
        {
            if (this.m_Explosion != null)
            {
                // The explosion spawns at the GoSpot, becomes a child of the bin and keeps the
                // prefab's rotation as its local rotation.
                GameObject Inst = Instantiate(this.m_Explosion, this.m_GoSpot.transform.position, this.m_Explosion.transform.rotation);
                Inst.transform.parent = this.transform;
                Inst.transform.localRotation = this.m_Explosion.transform.rotation;
            }
            if (this.m_Sound != null)
            {
                SoundMgr.PlaySoundOnCam(this.m_Sound, 0.5f);
            }
        }
        /// <summary>
        /// Three steps in series. First the object shrinks to 0.01 over 0.35 s. Next comes an
        /// explosion and a jump away. Last, a delegate returns true while the left mouse button is
        /// held and, once it is up, destroys the object and returns false. The first two steps
        /// check the object for null, so one destroyed elsewhere meanwhile is skipped.
        /// </summary>
        private ActionBase ActDestroyGO(GameObject _go)
        {
            ActionSerie ActDestrSerieu = new ActionSerie();

            Vector3 Scl = _go.transform.localScale;
            ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadIn, Scl, new Vector3(0.01f, 0.01f, 0.01f), 0.35f, null);
            ActIntScl.m_UpdateValue += () => { if (_go != null) { _go.transform.localScale = ActIntScl.GetValue(); this.m_RADst.Compute(); } };
            ActDestrSerieu.AddAction(ActIntScl);

            var ActDelegate = new ActionDelegate();
            ActDelegate.StartActionEvent += () =>
            {
                if (_go != null)
                {
                    this.ShowExplosion();
                    // Viewport (0.5, -1) is one screen height below the bottom centre, at a depth
                    // equal to the camera's distance from z = 0; the object is shifted by that
                    // point, not moved to it.
                    var OffScreenPos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, -1, -Camera.main.transform.position.z));
                    _go.transform.position = _go.transform.position + OffScreenPos;
                }
            };
            ActDestrSerieu.AddAction(ActDelegate);

            var ActDel2 = new ActionDelegate();
            ActDel2.DoActionEvent += () =>
            {
                if (Input.GetMouseButton(0) == false)
                {
                    this.DestroyObj(_go);
                    return false;
                }
                return true;
            };
            ActDestrSerieu.AddAction(ActDel2);

            return ActDestrSerieu;
        }

        /// <summary>
        /// Public single-object removal with an explosion; unlike DestroyCpt it has no shrink
        /// animation and does not check the blocked list.
        /// </summary>
        public void Destroy(GameObject go)
        {
            this.ShowExplosion();
            this.DestroyGO(go);
        }
        /// <summary>
        /// Fires m_EvtDestroyGo before the object is destroyed and m_EvtDestroy after.
        /// </summary>
        private void DestroyGO(GameObject _go)
        {
            if (this.m_EvtDestroyGo != null)
                this.m_EvtDestroyGo.Invoke(_go);
            this.DestroyObj(_go);
            if (this.m_EvtDestroy != null)
            {
                this.m_EvtDestroy.Invoke();
            }
        }

        public void RegisterGO(GameObject _go)
        {
            if (!this.m_LGoToDestroy.Contains(_go))
            {
                this.m_LGoToDestroy.Add(_go);
            }
        }
        /// <summary>
        /// Null components are ignored; the owning GameObject is what gets registered, so two
        /// components on one object register it once.
        /// </summary>
        public void RegisterCpt(Component _cpt)
        {
            if (_cpt != null && _cpt.gameObject != null)
                this.RegisterGO(_cpt.gameObject);
        }
        public void DeregisterGO(GameObject _go)
        {
            this.m_LGoToDestroy.Remove(_go);
        }
        public void DeregisterCpt(Component _cpt)
        {
            if (_cpt != null && _cpt.gameObject != null)
                this.DeregisterGO(_cpt.gameObject);
        }

        /// <summary>
        /// Because _obj is typed as Object, this call binds to Unity's static Object.Destroy and
        /// not to Trash.Destroy(GameObject); with m_DestroyImmediate set the object is gone before
        /// this returns instead of at the end of the frame.
        /// </summary>
        private void DestroyObj(Object _obj)
        {
            if (this.m_DestroyImmediate)
                DestroyImmediate(_obj);
            else
                Destroy(_obj);
        }
        void Update()
        {
            this.m_ActMgr.Update();
        }

        /// <summary>
        /// Distance in the XY plane: both points become Vector2, so any z difference from the white
        /// background is ignored.
        /// </summary>
        public float DistanceToTrash(Vector2 Pos)
        {
            Vector2 DstPos = this.m_RndBckWhite.transform.position;
            return Vector3.Distance(Pos, DstPos);
        }
    }
}
