/*
 * Drives a draggable dragon whose collected Ecaille pieces trail behind it as a chained body.
 * Touch-down on the Dragable starts movement and touch-up calls Reset. While moving, LateUpdate
 * derives a heading from the frame-to-frame change in position; while idle, it eases the right
 * axis instead. In both cases ComputeBody then places every collected piece relative to the one
 * before it. Eating and moving to a point are queued on m_ActMgr, which Update advances, so Eat
 * clears any pending sequence before adding its own.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;
using TalreLin.Views;

namespace TalreLin.School.Activities._Quarantine.Pattern.Scripts
{
    public class Dragon : MonoBehaviour
    {
        public Animator m_Anim;
        public Dragable m_Dgbl;
        /// <summary>
        /// Smoothed heading, scaled by the distance moved in the last frame; Reset sets it back to
        /// zero.
        /// </summary>
        public Vector3 m_Direction = Vector3.zero;
        /// <summary>
        /// Position at the end of the previous UpdateDir. Reset resyncs it so the next drag
        /// measures movement from where the dragon stopped.
        /// </summary>
        Vector3 m_LastPos = Vector3.zero;
        public float m_CurrentM = 0;
        public bool m_IsMoving = false;

        /// <summary>
        /// List order is the body order: index 0 follows the head and each later piece follows the
        /// one before it.
        /// </summary>
        public List<Ecaille> m_LEcailes = new List<Ecaille>();
        public ActionMgr m_ActMgr = new ActionMgr();
        public List<AudioClip> m_LAudioEat = new List<AudioClip>();
        public BoxCollider m_BxInput;

        void Start()
        {
            m_ActMgr.Start();
            // Touch-up returns the dragon to idle and touch-down starts movement with the mouth
            // open.
            m_Dgbl.m_TouchUp += Reset;
            m_Dgbl.m_TouchDown += InitMove;
        }

        public void InitMove()
        {
            m_IsMoving = true;
            OpenMouth();
        }

        void Update()
        {
            m_ActMgr.Update();
        }

        void LateUpdate()
        {
            if(m_IsMoving)
            {
                UpdateMove();
            }
            else
            {
                var _right = transform.right;
                // Each component is interpolated between its current value and that value plus the
                // matching world-right component, using the same parameters on every axis.
                // Assigning the result to transform.right turns the dragon toward it.
                _right.x = Interpolation.Interpolate(_right.x, _right.x + Vector3.right.x, 0.2f, 1f, Ease.Linear);
                _right.y = Interpolation.Interpolate(_right.y, _right.y + Vector3.right.y, 0.2f, 1f, Ease.Linear);
                _right.z = Interpolation.Interpolate(_right.z, _right.z + Vector3.right.z, 0.2f, 1f, Ease.Linear);
                transform.right = _right;
            }
            // Runs in both branches so the body keeps following whether or not the head is
            // dragged.
            ComputeBody();
        }

        void UpdateMove()
        {
            UpdateDir();
            UpdateOrientation();
        }

        public void Reset()
        {
            m_IsMoving = false;
            m_LastPos = transform.position;
            m_Direction = Vector3.zero;
            Idle();
        }

        public void AddEcaille(Ecaille _ec)
        {
            // The Contains guard means a piece is added and has its halo hidden only once.
            if(!m_LEcailes.Contains(_ec))
            {
                _ec.ShowHallo(false);
                m_LEcailes.Add(_ec);
            }
        }

        float Sens()
        {
            // Fixed sign used by UpdateDir and UpdateOrientation. With -1, scale.x is forced
            // positive and transform.right is set opposite to m_Direction.
            return -1;
        }

        void UpdateDir()
        {
            // When the dragon has not moved, m_Direction keeps its last value and only m_CurrentM
            // drops to 0.
            if(transform.position != m_LastPos)
            {
                float _Norm = 0;
                m_Direction = transform.position - m_LastPos;
                _Norm = m_Direction.magnitude;
                m_Direction = m_Direction.normalized;

                var _curRight = transform.right;
                _curRight *= Sens();
                // Blends the current facing (right times Sens) with facing plus the new unit step,
                // so a sudden change of drag direction turns the dragon gradually.
                m_Direction = Interpolation.Interpolate(_curRight, _curRight +m_Direction, 0.5f, 2f, Ease.Linear);

                // Flattening z keeps the rotation in the XY plane. Multiplying by _Norm makes the
                // length track the step, e.g. a 0.3-unit move gives a length-0.3 heading.
                m_Direction.z = 0;
                m_Direction *= _Norm;
            }
            m_CurrentM = (transform.position - m_LastPos).magnitude;
            m_LastPos = transform.position;
        }

        void UpdateOrientation()
        {
            var _Scl = transform.localScale;
            _Scl.x = Mathf.Abs(_Scl.x) * -Sens();
            transform.localScale = _Scl;
            Oriente_LL(m_Direction * Sens());
        }

        void Oriente_LL(Vector3 _right)
        {
            transform.right = _right;
        }

        void Orientate()
        {
            Oriente_LL(m_Direction);
        }

        public void ComputeBody()
        {
            GameObject _Last = gameObject;
            // The first gap starts at 45% of the head's width; 45% of each piece's root width is
            // then added.
            float _Offset = SizeX(gameObject) * 0.45f;
            for(int i = 0; i < m_LEcailes.Count; ++i)
            {
                // Grows with the index: i=0 gives 2, i=1 gives 5, i=2 gives 10. _F is
                // sqrt(_V)*1.15 (≈1.63 for i=0), so each piece interpolates with different
                // parameters than the one ahead.
                float _V = 1 + Mathf.Pow(i + 1, 2);

                var _Cur = m_LEcailes[i].gameObject;
                var _RootGo = m_LEcailes[i].m_Root.gameObject;
                _Offset += SizeX(_RootGo) * 0.45f;

                Vector3 _Right = Vector3.Lerp(_Cur.transform.right, _Last.transform.right, 0.2f);
                float _F = Mathf.Sqrt(_V) * 1.15f;
                _Right.x = Interpolation.Interpolate(_Cur.transform.right.x, _Cur.transform.right.x + _Last.transform.right.x, _F, _V, Ease.Linear);
                _Right.y = Interpolation.Interpolate(_Cur.transform.right.y, _Cur.transform.right.y + _Last.transform.right.y, _F, _V, Ease.Linear);
                _Right.z = Interpolation.Interpolate(_Cur.transform.right.z, _Cur.transform.right.z + _Last.transform.right.z, _F, _V, Ease.Linear);

                _Cur.transform.right = _Right;

                Vector3 _Pos = _Cur.transform.position;
                _F = _V * 0.3f;
                // The target is the previous piece's position pushed along its right axis by the
                // combined half-widths; _D is the remaining gap to close.
                Vector3 _D = _Last.transform.position + _Last.transform.right.normalized * _Offset - _Pos;
                _Pos += Interpolation.Interpolate(Vector3.zero, Vector3.zero + _D, _F, _V, Ease.Linear);
                // Each piece sits deeper than the head and than the piece before it: z+1 for i=0
                // and z+1.2 for i=2.
                _Pos.z = transform.position.z + 1 + 0.1f * i;
                // Small bob of amplitude 0.05 along the piece's up axis. Piece i has a period of
                // 10/(i+1) seconds, so later pieces bob faster.
                _Pos += _Cur.transform.up * Mathf.Sin(0.2f * Mathf.PI * ((i + 1) * Time.realtimeSinceStartup)) * 0.05f;
                _Cur.transform.position = _Pos;
                _Last = (_Cur);

                // Starts the next gap from half of this piece's root width.
                _Offset = SizeX(_RootGo) * 0.5f;
            }
        }

        /// <summary>
        /// Temporarily aligns the object with world right to read its unrotated render width, then
        /// restores the original orientation.
        /// </summary>
        float SizeX(GameObject _go)
        {
            var _R = _go.transform.right;
            _go.transform.right = Vector3.right;
            var _r = _go.BoundsRender().size.x;
            _go.transform.right = _R;
            return _r;
        }

        public void OpenMouth()
        {
            m_Anim.SetTrigger("OuvrirBouche");
        }

        public void Idle()
        {
            m_Anim.SetTrigger("idle");
        }

        public void Mache()
        {
            m_Anim.SetTrigger("Mache");
        }

        public void Happy()
        {
            m_Anim.SetTrigger("youpi");
        }

        public void NotHappy()
        {
            m_Anim.SetTrigger("pasGlop");
        }

        bool MouthIsOpen()
        {
            return m_Anim.GetCurrentAnimatorStateInfo(0).IsName("AnimTeteOuvreBouche");
        }

        /// <summary>
        /// Builds the eat sequence. If the mouth is not already open, it opens it and waits 0.2 s.
        /// It then chews, plays a random eat clip if any exist, and waits 0.75 s. Finally it
        /// reopens the mouth if the dragon is still moving, otherwise it goes idle.
        /// </summary>
        ActionBase ActEat_LL()
        {
            var _A = new ActionSerie();
            if(!MouthIsOpen())
            {
                _A.AddAction(OpenMouth);
                _A.AddAction(new ActionWait(0.2f));
            }
            _A.AddAction(Mache);
            _A.AddAction( () =>
            {
                if(m_LAudioEat.Count > 0)
                {
                    // The integer Random.Range excludes its upper bound, so _N is a valid index;
                    // the Count check avoids an empty range.
                    int _N = UnityEngine.Random.Range(0, m_LAudioEat.Count);
                    SoundMgr.PlaySoundOnCam(m_LAudioEat[_N]);                    
                }
                
            });
            _A.AddAction(new ActionWait(0.75f));
            _A.AddAction(() => 
            {
                if(m_IsMoving)
                {
                    OpenMouth();
                }
                else
                {
                    Idle();
                }
            });
            return _A;
        }

        public void Eat(Ecaille _ec)
        {
            if(!m_LEcailes.Contains(_ec))
            {
                // Clearing drops any pending eat or Goto sequence, so eating in quick succession
                // restarts the animation from the new piece.
                m_ActMgr.Clear();
                AddEcaille(_ec);
                m_ActMgr.Add(ActEat_LL());
            }
        }

        public void Explose()
        {
            // Only forgets the pieces; their objects stay in the scene where they are.
            m_LEcailes.Clear();
        }

        public void Goto(Vector3 _pos)
        {
            var _actSerie = new ActionSerie();
            _actSerie.AddAction(InitMove);
            _actSerie.AddAction(new ActionGoTo(gameObject, _pos, 2.0f, Ease.Linear, false));
            // Reset at the end resyncs m_LastPos and returns the dragon to idle.
            _actSerie.AddAction(Reset);
            m_ActMgr.Add(_actSerie);
        }

        public void Destroy()
        {
            // Destroys the collected pieces first, then the dragon itself.
            for(int i = 0; i < m_LEcailes.Count;++i)
            {
                Destroy(m_LEcailes[i].gameObject);
            }
            m_LEcailes.Clear();
            Destroy(gameObject);
        }

        public void SetInputable(bool _value)
        {
            // Turning off the input collider stops the player from grabbing the dragon.
            m_BxInput.enabled = _value;
        }
    }
}
