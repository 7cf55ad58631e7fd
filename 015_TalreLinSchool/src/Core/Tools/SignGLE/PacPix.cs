/*
 * Animates a round character face built on GLESignBase. Its two mouth roots open and close, its
 * pupils glance, it lunges forward on a beat, talks while a clip plays, and can be hit or die.
 * Every animation is an action queued on m_ActMgr, so calls that clear the manager (Hited, and
 * CloseMouth by default) cancel everything queued before, including a beat or talk loop. How the
 * mouth opens depends on currentSign: zero slides the jaws apart vertically, and any other value
 * tilts them by an angle signed like currentSign.
 */
namespace TalreLin.School.Core.Tools.SignGLE
{
    using System;
    using UnityEngine;

    public class PacPix : GLESignBase
    {
        /// <summary>
        /// When set, Start plays one beat right away.
        /// </summary>
        public bool m_BeatOnAwake = true;
        public GameObject m_PupilleL;
        public GameObject m_PupilleR;
        public GameObject m_EyeL;
        public GameObject m_EyeR;
        public GameObject m_EyeDeadL;
        public GameObject m_EyeDeadR;
        /// <summary>
        /// Called once per beat with -(int)currentSign, the direction the face lunged in.
        /// </summary>
        public Action<int> m_OnBeatInt;
        public Action m_OnBeat;
        /// <summary>
        /// Appended after the beat series only if it is already set when Beat builds it.
        /// </summary>
        public Action m_OnBeatEnd;
        public Action m_OnDied;
        private bool m_IsBeating;
        /// <summary>
        /// The running talk loop; null when not talking, which StopTalking uses to decide whether
        /// to close the mouth.
        /// </summary>
        private ActionBase m_ActTalk;
        /// <summary>
        /// The series Say queued last, kept so the next Say can empty it.
        /// </summary>
        private ActionSerie m_ActSay;
        /// <summary>
        /// Voice source of the current line, whose GameObject the next Say destroys.
        /// </summary>
        private AudioSource m_CurrentSpeak;

        public bool IsBeating
        {
            get { return this.m_IsBeating; }
        }

        private void Start()
        {
            // Set before Beat queues anything, so IsBeating reads true from the first frame when
            // a beat is coming, and stays false when m_BeatOnAwake is off.
            this.m_IsBeating = this.m_BeatOnAwake;
            this.SetColor(this.m_Col);
            this.AppearEyes();
            if (this.m_BeatOnAwake)
            {
                this.Beat();
            }
        }
        /// <summary>
        /// Queues two actions side by side. One is a 0.3 s wait followed by one non-looping beat,
        /// plus m_OnBeatEnd if set. The other moves the pupils to their sign position, and it
        /// starts at once rather than after the wait.
        /// </summary>
        private void Beat()
        {
            ActionSerie ActBeatSerie = new ActionSerie();
            ActBeatSerie.AddAction(new ActionWait(0.3f));
            ActBeatSerie.AddAction(this.ActBeat_LL(false, this.m_OnBeatInt, this.m_OnBeat));

            ActionParallel ActParallPupPos = new ActionParallel();
            // For a non-zero sign both pupils get the same point, shifted 0.23 against the sign;
            // for sign 0 they spread to ±0.23 and sit higher at -0.1.
            var PosR = new Vector3(0.23f * -(int)this.currentSign, -0.2f, -0.2f);
            var PosL = new Vector3(0.23f * -(int)this.currentSign, -0.2f, -0.2f);
            if (currentSign == 0)
            {
                PosR = new Vector3(0.23f, -0.1f, -0.2f);
                PosL = new Vector3(-0.23f, -0.1f, -0.2f);
            }
            ActParallPupPos.AddAction(this.PuppilleLook(PosL, PosR));
            this.m_IsBeating = true;
            if (this.m_OnBeatEnd != null)
            {
                ActBeatSerie.AddAction(this.m_OnBeatEnd);
            }
            this.m_ActMgr.Add(ActBeatSerie);
            this.m_ActMgr.Add(ActParallPupPos);
        }
        /// <summary>
        /// Moves and turns both mouth roots linearly to the base class's pose for the sign over
        /// _duration, with the pupils moving in parallel. Rotations go through the roots' up
        /// vectors and LookRotation with forward fixed, so each root only turns about z.
        /// currentSign is updated before anything is built, so later beats and mouth moves use the
        /// new sign.
        /// </summary>
        protected override ActionBase ComputeShape(GLESignTypes _sign, float _duration)
        {
            this.currentSign = _sign;
            int dir = (int)this.currentSign;
            ActionSerie ActSerieBase = new ActionSerie();

            ActionParallel ActParallMoveRoot = new ActionParallel();

            ActionInterpolateVec3 ActIntUp = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, this.m_RootUp.transform.localPosition, this.GetRootPos(dir, true), _duration, null);
            ActIntUp.m_UpdateValue += () => this.m_RootUp.transform.localPosition = ActIntUp.GetValue();

            ActionInterpolateVec3 ActIntDown = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, this.m_RootDown.transform.localPosition, this.GetRootPos(dir, false), _duration, null);
            ActIntDown.m_UpdateValue += () => this.m_RootDown.transform.localPosition = ActIntDown.GetValue();

            ActionInterpolateVec3 ActIntRotUp = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, this.m_RootUp.transform.up, this.GetRootRot(dir, true), _duration, null);
            ActIntRotUp.m_UpdateValue += () => this.m_RootUp.transform.localRotation = Quaternion.LookRotation(Vector3.forward, ActIntRotUp.GetValue());

            ActionInterpolateVec3 ActIntRotDown = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, this.m_RootDown.transform.up, this.GetRootRot(dir, false), _duration, null);
            ActIntRotDown.m_UpdateValue += () => this.m_RootDown.transform.localRotation = Quaternion.LookRotation(Vector3.forward, ActIntRotDown.GetValue());

            ActParallMoveRoot.AddAction(ActIntUp);
            ActParallMoveRoot.AddAction(ActIntDown);
            ActParallMoveRoot.AddAction(ActIntRotUp);
            ActParallMoveRoot.AddAction(ActIntRotDown);

            var PosR = new Vector3(0.23f * -dir, -0.2f, -0.2f);
            var PosL = new Vector3(0.23f * -dir, -0.2f, -0.2f);
            if (dir == 0)
            {
                PosR = new Vector3(0.23f, -0.1f, -0.2f);
                PosL = new Vector3(-0.23f, -0.1f, -0.2f);
            }
            // Pupils take the same positions as in Beat so both paths end with the same gaze.
            ActParallMoveRoot.AddAction(this.PuppilleLook(PosL, PosR));
            ActSerieBase.AddAction(ActParallMoveRoot);
            return ActSerieBase;
        }

        /// <summary>
        /// Tilts the jaws by _degree: the upper root's up vector goes to (sin, cos) and the lower
        /// one's to the mirror (-sin, cos). Both share a duration of the upper root's remaining
        /// angle × 0.01 / _speed: from upright to 45° at speed 1 that is 0.45 s, and already at the
        /// target it is 0.
        /// </summary>
        private ActionBase OpenMouthMode1(float _degree, VALROVIA.Core.Math.Ease _fct, float _speed)
        {
            float sin = Mathf.Sin(_degree * Mathf.Deg2Rad );
            float cos = Mathf.Cos(_degree * Mathf.Deg2Rad);
            var UpDir = new Vector3(sin, cos, 0);
            var DownDir = new Vector3(-sin, cos, 0);
            ActionParallel ActParellRot = new ActionParallel();
            var Duration = Mathf.Abs(Vector3.Angle(this.m_RootUp.transform.up, UpDir) * 0.01f) / _speed;
            ActionInterpolateVec3 ActIntRotUp = new ActionInterpolateVec3(_fct, this.m_RootUp.transform.up, UpDir, Duration, null);
            ActIntRotUp.m_UpdateValue += () => this.m_RootUp.transform.localRotation = Quaternion.LookRotation(Vector3.forward, ActIntRotUp.GetValue());

            ActionInterpolateVec3 ActIntRotDown = new ActionInterpolateVec3(_fct, this.m_RootDown.transform.up, DownDir, Duration, null);
            ActIntRotDown.m_UpdateValue += () => this.m_RootDown.transform.localRotation = Quaternion.LookRotation(Vector3.forward, ActIntRotDown.GetValue());

            ActParellRot.AddAction(ActIntRotUp);
            ActParellRot.AddAction(ActIntRotDown);
            return ActParellRot;
        }
        /// <summary>
        /// Slides the upper root to y = _y and the lower to -_y. Both use the upper root's distance
        /// × 0.5 / _speed, so from closed to 0.75 at speed 1 they take 0.375 s.
        /// </summary>
        private ActionBase OpenMouthMode0(float _y, VALROVIA.Core.Math.Ease _fct, float _speed)
        {
            var UpPos = new Vector3(0, _y, 0);
            var DownPos = new Vector3(0, -_y, 0);
            ActionParallel ActParallMoveRoot = new ActionParallel();

            var Duration = Vector3.Distance(UpPos, this.m_RootUp.transform.localPosition) * 0.5f / _speed;
            ActionInterpolateVec3 ActIntUp = new ActionInterpolateVec3(_fct, this.m_RootUp.transform.localPosition, UpPos, Duration, null);
            ActIntUp.m_UpdateValue += () => this.m_RootUp.transform.localPosition = ActIntUp.GetValue();

            ActionInterpolateVec3 ActIntDown = new ActionInterpolateVec3(_fct, this.m_RootDown.transform.localPosition, DownPos, Duration, null);
            ActIntDown.m_UpdateValue += () => this.m_RootDown.transform.localPosition = ActIntDown.GetValue();

            ActParallMoveRoot.AddAction(ActIntUp);
            ActParallMoveRoot.AddAction(ActIntDown);
            return ActParallMoveRoot;
        }

        private ActionBase PuppilleLook(Vector3 _Pos)
        {
            ActionParallel ActParall = new ActionParallel();
            var Duration = Vector3.Distance(this.m_PupilleL.transform.localPosition, _Pos) * 0.25f;
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, this.m_PupilleL.transform.localPosition, _Pos, Duration, null);
            ActInt.m_UpdateValue += () => { this.m_PupilleL.transform.localPosition = ActInt.GetValue(); this.m_PupilleR.transform.localPosition = ActInt.GetValue(); };
            ActParall.AddAction(ActInt);

            return ActParall;
        }
        /// <summary>
        /// Each pupil glides for a quarter of its own distance, so the farther pupil takes longer.
        /// </summary>
        private ActionBase PuppilleLook(Vector3 _PosL, Vector3 _PosR)
        {
            ActionParallel ActParall = new ActionParallel();
            var DurationL = Vector3.Distance(this.m_PupilleL.transform.localPosition, _PosL) * 0.25f;
            var DurationR = Vector3.Distance(this.m_PupilleR.transform.localPosition, _PosR) * 0.25f;

            ActionInterpolateVec3 ActIntL = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, this.m_PupilleL.transform.localPosition, _PosL, DurationL, null);
            ActIntL.m_UpdateValue += () => this.m_PupilleL.transform.localPosition = ActIntL.GetValue();

            ActionInterpolateVec3 ActIntR = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, this.m_PupilleR.transform.localPosition, _PosR, DurationR, null);
            ActIntR.m_UpdateValue += () => this.m_PupilleR.transform.localPosition = ActIntR.GetValue();
            ActParall.AddAction(ActIntL);
            ActParall.AddAction(ActIntR);

            return ActParall;
        }

        /// <summary>
        /// _value scales the opening: 0 closes, 1 is the normal opening and above 1 over-opens.
        /// Sign 0 gives a vertical gap of 0.75 × _value; any other sign gives 45° × _value tilted
        /// in the sign's direction, e.g. a negative sign with 1.5 gives -67.5°. The sign is read
        /// when the action is built, not when it runs.
        /// </summary>
        private ActionBase OpenMouth_LL(float _value, VALROVIA.Core.Math.Ease _fct, float _speed)
        {
            ActionBase ActOpenMouth = null;
            if (currentSign == 0)
            {
                ActOpenMouth = this.OpenMouthMode0(0.75f * _value, _fct, _speed);
            }
            else
            {
                ActOpenMouth = this.OpenMouthMode1(45f * Mathf.Sign((int)this.currentSign) * _value, _fct, _speed);
            }
            
            return ActOpenMouth;
        }
        /// <summary>
        /// Full opening at normal speed; handed uncalled to ActionInsertAction elsewhere so each
        /// opening starts from the pose it finds.
        /// </summary>
        private ActionBase ActOpenMouth()
        {
            return this.OpenMouth_LL(1f, VALROVIA.Core.Math.Ease.QuadInOut, 1f);
        }
        /// <summary>
        /// Full close at three times the opening speed.
        /// </summary>
        private ActionBase ActCloseMouth()
        {
            return this.OpenMouth_LL(0f, VALROVIA.Core.Math.Ease.QuadInOut, 3f);
        }
        /// <summary>
        /// Cancels every queued action, swaps in the dead eyes and plays the Sounds/Canard clip. It
        /// then snaps the mouth shut at speed 3.5 and reopens it fully at speed 4. Nothing here
        /// turns the dead eyes back off.
        /// </summary>
        public void Hited()
        {
            this.m_ActMgr.Clear();
            this.SetDeadEye(true);
            ActionSerie ActHitSerie = new ActionSerie();
            ActHitSerie.AddAction(()=> SoundMgr.PlaySoundOnCam("Sounds/Canard"));
            // The reopen is built when it is reached, so it starts from closed, not from the pose
            // at the hit.
            ActHitSerie.AddAction(this.OpenMouth_LL(0f, VALROVIA.Core.Math.Ease.QuadIn, 3.5f));
            ActHitSerie.AddAction(new ActionInsertAction(() => this.OpenMouth_LL(1f, VALROVIA.Core.Math.Ease.QuadIn, 4f)));
            this.m_ActMgr.Add(ActHitSerie);
        }

        /// <summary>
        /// One lunge in two phases. First the face zooms from the current x scale to twice it and
        /// slides 3 units against the sign over 0.3 s, while the mouth over-opens to 1.5, closes
        /// and the callbacks fire. Then it zooms and slides back over 0.3 s while the mouth
        /// reopens. Sizes come from localScale.x when the series is built, so a face at scale 1
        /// goes 1 → 2 → 1. m_IsBeating is true from the first step to the last, and with _loop the
        /// series repeats.
        /// </summary>
        private ActionBase ActBeat_LL(bool _loop = false, Action<int> _OnBeatInt = null, Action _OnBeat = null)
        {
            float Size = 2f;
            float BaseSize = 1f;
            BaseSize *= this.transform.localScale.x;
            Size *= this.transform.localScale.x;
            ActionSerie ActSerie = new ActionSerie();
            ActSerie.m_IsLooping = _loop;

            ActSerie.AddAction(() =>
            {
                this.m_IsBeating = true;
            });

            ActionParallel ActParallZoom = new ActionParallel();
            ActionInterpolate ActZoom = new ActionInterpolate(VALROVIA.Core.Math.Ease.QuadInOut, BaseSize, Size, 0.3f, null);
            ActZoom.m_UpdateValue += () => this.transform.localScale = Vector3.one * ActZoom.GetValue();

            ActionInterpolateVec3 ActMove = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadInOut, Vector3.zero, new Vector3(3 * -(int)this.currentSign, 0, 0), 0.3f, null);
            ActMove.m_UpdateValue += () => this.transform.localPosition = ActMove.GetValue();

            ActionSerie ActSerieOpen = new ActionSerie();
            ActSerieOpen.AddAction(this.OpenMouth_LL(1.5f, VALROVIA.Core.Math.Ease.QuadInOut, 1.25f));
            // Built when reached, so the close starts from the over-opened pose.
            ActSerieOpen.AddAction(new ActionInsertAction(this.ActCloseMouth));
            if (_OnBeatInt != null)
            {
                // Callbacks run after the close, still inside the zoom phase, and read currentSign
                // at that moment.
                ActSerieOpen.AddAction(() => _OnBeatInt(-(int)this.currentSign));
            }
            if (_OnBeat != null)
            {
                ActSerieOpen.AddAction(() => _OnBeat());
            }

            ActParallZoom.AddAction(ActZoom);
            ActParallZoom.AddAction(ActMove);
            ActParallZoom.AddAction(ActSerieOpen);
            ActSerie.AddAction(ActParallZoom);

            ActionParallel ActParallBackZoom = new ActionParallel();
            ActionInterpolate ActDeZoom = new ActionInterpolate(VALROVIA.Core.Math.Ease.QuadInOut, Size, BaseSize, 0.3f, null);
            ActDeZoom.m_UpdateValue += () => this.transform.localScale = Vector3.one * ActDeZoom.GetValue();
            ActionInterpolateVec3 ActMoveBack = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadInOut, new Vector3(3 * -(int)this.currentSign, 0, 0), Vector3.zero, 0.3f, null);
            ActMoveBack.m_UpdateValue += () => this.transform.localPosition = ActMoveBack.GetValue();

            ActParallBackZoom.AddAction(new ActionInsertAction(this.ActOpenMouth));
            ActParallBackZoom.AddAction(ActDeZoom);
            ActParallBackZoom.AddAction(ActMoveBack);
            ActSerie.AddAction(ActParallBackZoom);
            ActSerie.AddAction(() =>
            {
                this.m_IsBeating = false;
            });
            return ActSerie;
        }

        /// <summary>
        /// Both eyes grow from zero to the left eye's current scale over 0.7 s with an elastic
        /// overshoot, so the right eye ends at the left eye's scale.
        /// </summary>
        private void AppearEyes()
        {
            Vector3 BaseScl = this.m_EyeL.transform.localScale;
            this.m_EyeL.transform.localScale = Vector3.zero;
            this.m_EyeR.transform.localScale = Vector3.zero;
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.ElasticOut, Vector3.zero, BaseScl, 0.7f, null);
            ActInt.m_UpdateValue += () => { this.m_EyeL.transform.localScale = ActInt.GetValue(); this.m_EyeR.transform.localScale = ActInt.GetValue(); };
            this.m_ActMgr.Add(ActInt);
        }

        /// <summary>
        /// Colour fades to black and both eyes shrink to zero over 0.5 s; only then are the eyes
        /// disabled and m_OnDied called.
        /// </summary>
        private ActionBase Die_LL()
        {
            ActionSerie ActSeriDie = new ActionSerie();

            ActionParallel ActParallDie = new ActionParallel();
            ActionInterpolateColor ActIntCol = new ActionInterpolateColor(VALROVIA.Core.Math.Ease.Linear, this.m_Col, Color.black, 0.5f, null);
            ActIntCol.m_UpdateValue += () => this.m_Col = ActIntCol.GetValue();

            Vector3 Scl = this.m_EyeL.transform.localScale;
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadInOut, Scl, Vector3.zero, 0.5f, null);
            ActInt.m_UpdateValue += () => { this.m_EyeL.transform.localScale = ActInt.GetValue(); this.m_EyeR.transform.localScale = ActInt.GetValue(); };

            ActParallDie.AddAction(ActIntCol);
            ActParallDie.AddAction(ActInt);

            ActSeriDie.AddAction(ActParallDie);
            ActSeriDie.AddAction(() =>
            {
                this.m_EyeL.SetActive(false);
                this.m_EyeR.SetActive(false);
                if (this.m_OnDied != null)
                {
                    this.m_OnDied();
                }
            });
            return ActSeriDie;
        }
        public void Die()
        {
            this.m_ActMgr.Add(this.Die_LL());
        }
        /// <summary>
        /// Instant version of Die: no animation and no m_OnDied call.
        /// </summary>
        public void SetDead()
        {
            this.m_Col = Color.black;
            this.m_EyeL.SetActive(false);
            this.m_EyeR.SetActive(false);
        }
        /// <summary>
        /// true hides every child of both eyes and shows the dead-eye objects; false does the
        /// reverse.
        /// </summary>
        private void SetDeadEye(bool _value)
        {
            foreach (Transform eye in this.m_EyeL.transform)
            {
                eye.gameObject.SetActive(!_value);
            }
            foreach (Transform eye in this.m_EyeR.transform)
            {
                eye.gameObject.SetActive(!_value);
            }
            this.m_EyeDeadL.gameObject.SetActive(_value);
            this.m_EyeDeadR.gameObject.SetActive(_value);
        }
        /// <summary>
        /// Snaps both pupils to the centre, slightly in front at z = -0.1, without animation and
        /// without removing any pupil move still queued.
        /// </summary>
        public void LookFront()
        {
            Vector3 Pos = Vector3.zero;
            Pos.z = -0.1f;
            this.m_PupilleL.transform.localPosition = Pos;
            this.m_PupilleR.transform.localPosition = Pos;
        }
        /// <summary>
        /// Eases the mouth to 0.2 of the full opening rather than fully shut. By default every
        /// queued action is cancelled first; StopTalking passes false to keep the others.
        /// </summary>
        public void CloseMouth(float _speed = 1, bool _clear = true)
        {
            if (_clear)
                this.m_ActMgr.Clear();
            this.m_ActMgr.Add(this.OpenMouth_LL(0.2f, VALROVIA.Core.Math.Ease.Linear, _speed));
        }

        /// <summary>
        /// Stops any talk loop first, then loops opening (speed 1) and closing (speed 3), each
        /// built when reached so it starts from the current pose.
        /// </summary>
        public void StartTalking()
        {
            this.StopTalking();
            var ActTalk = new ActionSerie();
            ActTalk.m_IsLooping = true;
            ActTalk.AddAction(new ActionInsertAction(this.ActOpenMouth));
            ActTalk.AddAction(new ActionInsertAction(this.ActCloseMouth));
            this.m_ActTalk = ActTalk;
            this.m_ActMgr.Add(this.m_ActTalk);
        }
        /// <summary>
        /// Removes only the talk loop, leaving other actions queued, and eases the mouth to 0.2 at
        /// speed 3; does nothing when not talking.
        /// </summary>
        public void StopTalking()
        {
            if (this.m_ActTalk != null)
            {
                this.m_ActMgr.Remove(this.m_ActTalk);
                this.m_ActTalk = null;
                this.CloseMouth(3f, false);
            }
        }

        /// <summary>
        /// Stops the previous voice source and empties its queued series before a new one starts,
        /// so lines never overlap and a cut-off line neither stops the new one nor runs its callback.
        /// </summary>
        public void Say(AudioClip _clip, Action _act = null, float _delay = 0)
        {
            if (this.m_CurrentSpeak != null)
            {
                Destroy(this.m_CurrentSpeak.gameObject);
            }
            if (this.m_ActSay != null)
            {
                this.m_ActSay.RemoveAllAction();
            }
            // _clip must not be null; its length sets how long the mouth moves.
            var clipLength = _clip.length;
            this.StartTalking();
            this.m_CurrentSpeak = SoundMgr.PlaySoundOnCam(_clip);
            ActionSerie ActSerie = new ActionSerie();
            ActSerie.AddAction(new ActionWait(clipLength));
            // Talking stops when the clip ends, and the callback then waits a further _delay
            // seconds.
            ActSerie.AddAction(this.StopTalking);
            if (_act != null)
            {
                ActSerie.AddAction(new ActionWait(_delay));
                ActSerie.AddAction(_act);
            }

            this.m_ActSay = ActSerie;
            this.m_ActMgr.Add(ActSerie);
        }
    }
}
