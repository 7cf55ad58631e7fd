/*
 * Lets a Nums object absorb other objects dropped on its ValuableSpot. Awake wires the spot's
 * enter, exit and compute callbacks, and OnDestroy removes them. Enter registers this eater with
 * the incoming NumsEateable, turns off that object's NumsAvoidance and opens the mouth animation;
 * exit reverses this. On compute, the incoming value is added to this object's value and the eaten
 * object is reparented under the eater. Eating happens only while both sides are unparented.
 * DisableEatble and ForceEat let outside code make the spot ignore or re-accept one specific
 * eatable.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    /// <summary>
    /// The required components make sure the GetComponent fallbacks in Init find a ValuableSpot and
    /// a Nums when the serialized fields are left empty.
    /// </summary>
    [RequireComponent(typeof(ValuableSpot))]
    [RequireComponent(typeof(Nums))]
    public class NumsEater : MonoBehaviour
    {
        [SerializeField] private ValuableSpot m_NSpot;
        [SerializeField] protected Nums m_Nums;
        /// <summary>
        /// Optional: every use is null-checked, so an eater without an animator still eats, just
        /// without mouth animation.
        /// </summary>
        [SerializeField] protected NumsAnimator m_NsAnim;

        public EventNums m_EvtHasEaten;
        /// <summary>
        /// Invoked with the eaten object's Nums after this eater's value has already been raised
        /// but before Eated() runs on the eatable; m_EvtHasEaten follows with this eater's own
        /// Nums.
        /// </summary>
        public EventNums m_EvtBeforeEating;

        public Nums Num => m_Nums;

        protected virtual void Awake()
        {
            Init();
        }

        private void Init()
        {
            if (m_NSpot == null)
            {
                m_NSpot = gameObject.GetComponent<ValuableSpot>();
            }

            // The enter and exit events each get two handlers; OnDestroy must remove exactly the
            // same set, or the spot keeps calling into this destroyed component.
            m_NSpot.m_OnCompute += Eat_LL;
            m_NSpot.m_OnExit += Exit;
            m_NSpot.m_OnExit += EnableAvoidance;
            m_NSpot.m_OnEnter += Enter;
            m_NSpot.m_OnEnter += DisableAvoidance;

            if (m_Nums == null)
            {
                m_Nums = gameObject.GetComponent<Nums>();
            }
        }

        private void Enter(ValuableBase _vlb)
        {
            // Only an unparented eater registers itself with the entering eatable.
            if (transform.parent == null)
            {
                var eatble = _vlb.gameObject.GetComponentRecu<NumsEateable>();
                if (eatble != null)
                {
                    eatble.RegisterEater(this);
                }
            }
        }

        private void OnDestroy()
        {
            m_NSpot.m_OnCompute -= Eat_LL;
            m_NSpot.m_OnExit -= Exit;
            m_NSpot.m_OnExit -= EnableAvoidance;
            m_NSpot.m_OnEnter -= Enter;
            m_NSpot.m_OnEnter -= DisableAvoidance;
        }

        private void Exit(ValuableBase _vlb)
        {
            // No parent check here, so an eater that became parented after the enter still
            // unregisters on exit.
            var eatble = _vlb.gameObject.GetComponentRecu<NumsEateable>();
            if (eatble != null)
            {
                eatble.UnRegisterEater(this);
            }
        }

        protected virtual void DisableAvoidance(ValuableBase _vlb)
        {
            if (transform.parent == null)
            {
                var eatble = _vlb.gameObject.GetComponentRecu<NumsEateable>();
                var av = _vlb.gameObject.GetComponentRecu<NumsAvoidance>();
                if (av != null)
                {
                    av.enabled = false;
                }
                if (m_NsAnim != null && eatble != null)
                {
                    m_NsAnim.OpenMouth();
                }
            }
        }

        private void EnableAvoidance(ValuableBase _vlb)
        {
            var av = _vlb.gameObject.GetComponentRecu<NumsAvoidance>();
            if (av != null)
            {
                av.enabled = true;
            }
            if (m_NsAnim != null)
            {
                m_NsAnim.Stop();
            }
        }

        private void Eat_LL(ValuableBase _n)
        {
            // Both sides must be unparented, so an object already reparented by an earlier eat is
            // refused. GetComponent is used here, not GetComponentRecu, so the NumsEateable must
            // sit on the ValuableBase's own object.
            if (m_Nums.transform.parent == null && _n != null && _n.transform.parent == null)
            {
                var eatble = _n.GetComponent<NumsEateable>(); ;
                Eat_LLL(eatble, _n.IntValue);
            }
        }

        protected virtual void Eat_LLL(NumsEateable _eatbl, int _value)
        {
            // HasBeenEated stops the same object from being eaten twice even if it is still
            // unparented.
            if (_eatbl != null && !_eatbl.HasBeenEated)
            {
                // The int overload of Random.Range excludes its maximum, so this picks 1 to 30,
                // formatted as two digits to pick a clip variant.
                var randVariantSound = Random.Range(1, 31);
                SoundMgr.PlaySoundOnCam("Sounds/Eating/NUMBERS_MIAM#" + randVariantSound.ToString("00"), 0.4f);
                if (m_NsAnim != null)
                {
                    m_NsAnim.Stop();
                }
                // Reparenting comes first, which makes the parent check in Eat_LL reject this
                // object on any later compute.
                _eatbl.transform.parent = transform;
                // Example: eater value 7 eating 5 gives SetValue(12, ...).
                var v = m_Nums.IntValue + _value;
                m_Nums.SetValue(v, 1000f);
                if (m_EvtBeforeEating != null)
                {
                    m_EvtBeforeEating.Invoke(_eatbl.gameObject.GetComponent<Nums>());
                }
                _eatbl.Eated();
                if (m_EvtHasEaten != null)
                {
                    m_EvtHasEaten.Invoke(m_Nums);
                }
            }
        }

        /// <summary>
        /// Makes the spot ignore this eatable's object and stops the animation; ForceEat is the
        /// counterpart.
        /// </summary>
        public void DisableEatble(NumsEateable _ns)
        {
            if (transform.parent == null)
            {
                m_NSpot.IgnoreGo(_ns.gameObject, true);
                if (m_NsAnim != null)
                {
                    m_NsAnim.Stop();
                }
            }
        }

        public void ForceEat(NumsEateable _ns)
        {
            if (transform.parent == null)
            {
                m_NSpot.IgnoreGo(_ns.gameObject, false);
                var vb = _ns.GetComponent<ValuableBase>();
                // Clears the ignore flag, then reuses DisableAvoidance so avoidance turns off and
                // the mouth opens just as on a normal enter.
                DisableAvoidance(vb);
            }
        }
    }
}
