/*
 * Extends the number eater so that numbers of opposite sign cancel: the magnitudes are subtracted
 * and the sign of the larger survives, while numbers of the same sign add. Eat_LLL works out the
 * signed result, plays a sound and starts the Eat coroutine. Eat freezes both pieces, runs
 * EatAnimation to slide the eaten piece over and vanish the cancelled rods, then calls
 * ComputeValues to apply the result. Finally it shifts the eater so the result lines up. A result
 * of zero destroys the eater.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Utilities;
using VALROVIA.Core.Math;

namespace TalreLin.School.Core.Tools.Nums.IntegerNums.Scripts
{
    public class IntegerNumsEater : NumsEater
    {
        private IntegerNums nums;

        protected override void Awake()
        {
            base.Awake();
            nums = m_Nums.gameObject.GetComponent<IntegerNums>();
        }

        /// <summary>
        /// An eater without IntegerNums counts as positive.
        /// </summary>
        private bool NumsIsPositive
        {
            get
            {
                return nums != null ? nums.IsPositive : true;
            }
        }

        protected override void DisableAvoidance(ValuableBase _vlb)
        {
            // Acts only while the eater has no parent. It stops the target's avoidance, and opens
            // the mouth only when a positive eater faces an eateable target.
            if (transform.parent == null)
            {
                NumsAvoidance na = _vlb.gameObject.GetComponentRecu<NumsAvoidance>();
                NumsEateable neat = _vlb.gameObject.GetComponentRecu<NumsEateable>();

                if (na != null)
                {
                    na.enabled = false;
                }

                if (m_NsAnim != null && neat != null && NumsIsPositive)
                {
                    m_NsAnim.OpenMouth();
                }
            }
        }


        /// <summary>
        /// If the target has no IntegerNums, or both signs match, the coroutine waits one frame and
        /// goes straight to ComputeValues. Otherwise endPosition is where the target slides to, and
        /// eaterPositionAdjustment is subtracted from the eater afterwards. Example: a laser 3
        /// eating a positive 5 sends the 5 to 2 units below the eater, then moves the eater down 2.
        /// </summary>
        protected IEnumerator Eat(NumsEateable eateable, IntegerNums eateableIntegerNums, bool isEaterPositive, int eaterValue)
        {
            Vector3 eaterPositionAdjustment = new Vector3(0, 0, 0);

            if (eateableIntegerNums == null)
            {
                yield return null;
            }
            else if (nums.IsPositive == eateableIntegerNums.IsPositive)
            {
                yield return null;
            }
            else
            {
                eateableIntegerNums.Freeze(false);
                nums.Freeze(false);
                Vector3 endPosition;
                if (eateableIntegerNums.IsPositive)
                {
                    if (eateableIntegerNums.Value > nums.Value)
                    {
                        endPosition = (nums.transform.position + new Vector3(0, nums.Value - eateableIntegerNums.Value, 0));
                        eaterPositionAdjustment = new Vector3(0, eateableIntegerNums.Value - nums.Value, 0);
                    }
                    else
                    {
                        // Positive target no larger than the laser eater, for example 2 into 3:
                        // the target slides onto the eater, which then moves up 2.
                        endPosition = nums.transform.position;
                        eaterPositionAdjustment = new Vector3(0, -eateableIntegerNums.Value, 0);
                    }
                    yield return StartCoroutine(EatAnimation(eateableIntegerNums, endPosition));
                }
                else
                {
                    if (eateableIntegerNums.Value > nums.Value)
                    {
                        // Laser target larger than the positive eater, for example 5 into 3: the
                        // target slides onto the eater, which then moves up 3. In the else branch
                        // the eater stays where it is.
                        endPosition = nums.transform.position;
                        eaterPositionAdjustment = new Vector3(0, -nums.Value, 0);
                    }
                    else
                    {
                        endPosition = nums.transform.position + new Vector3(0, nums.Value - eateableIntegerNums.Value, 0);
                    }
                    yield return StartCoroutine(EatAnimation(eateableIntegerNums, endPosition));
                }
                // Both pieces stay frozen for the whole animation and are released here, before
                // ComputeValues may destroy the eater.
                nums.Freeze(true);
                eateableIntegerNums.Freeze(true);
            }
            ComputeValues(eateable, eaterValue, isEaterPositive);
            // Unity defers Destroy to the end of the frame, so this shift still runs when
            // ComputeValues has destroyed the eater.
            nums.transform.position -= eaterPositionAdjustment;
        }

        /// <summary>
        /// Computes the signed result: eater -3 with positive 5 gives resultValue 2, isPositive true; then
        /// only the magnitude is kept.
        /// </summary>
        protected override void Eat_LLL(NumsEateable _eatbl, int _value)
        {
            // Eaters without IntegerNums keep the base behaviour.
            if (nums == null)
            {
                base.Eat_LLL(_eatbl, _value);
                return;
            }

            IntegerNums eateableIntegerNums = _eatbl.GetComponent<IntegerNums>();
            // isEateablePositive defaults to positive when the eateable has no IntegerNums.
            bool isEateablePositive = true;
            bool differentSign = false;
            bool isPositive = nums.IsPositive;
            int resultValue = 0;

            if (eateableIntegerNums != null)
            {
                isEateablePositive = eateableIntegerNums.IsPositive;
            }

            // With opposite signs the laser side counts as negative. For example, a positive eater
            // 3 and a laser 5 give 3 - 5 = -2, so isPositive is false.
            if (nums.IsPositive != isEateablePositive)
            {
                differentSign = true;
                if (!nums.IsPositive)
                {
                    resultValue = -m_Nums.IntValue + _value;
                    isPositive = (resultValue >= 0);
                }
                else
                {
                    resultValue = m_Nums.IntValue - _value;
                    isPositive = (resultValue >= 0);
                }
            }

            // Only the magnitude is passed on. With matching signs it is the plain sum, for
            // example 3 and 4 give 7, and isPositive keeps the eater's sign.
            resultValue = differentSign ? System.Math.Abs(resultValue) : (m_Nums.IntValue + _value);

            if (_eatbl != null && !_eatbl.HasBeenEated)
            {
                if (nums.IsPositive)
                {
                    // Random.Range with ints excludes its maximum, so this picks a clip index from
                    // 1 to 30, formatted as two digits such as 07.
                    int r = Random.Range(1, 31);
                    SoundMgr.PlaySoundOnCam("Sounds/Eating/NUMBERS_MIAM#" + r.ToString("00"), 0.4f, false);
                }
                else
                {
                    nums.laserDisplayer.PlayLaserSound();
                }

                if (m_NsAnim != null)
                {
                    m_NsAnim.Stop();
                }
                            
                // The result is computed now and handed to the coroutine, which applies it only
                // after the animation.
                _eatbl.transform.parent = transform;
                StartCoroutine(Eat(_eatbl, eateableIntegerNums, isPositive, resultValue));
            }
        }


        private void ComputeValues(NumsEateable eateable, int eaterValue, bool isEaterPositive)
        {
            // Marks the target as eaten and raises the has-eaten event before the eater's value
            // changes or the eater is destroyed.
            eateable.Eated();
            m_EvtHasEaten?.Invoke(m_Nums);

            if (eaterValue == 0)
            {
                Destroy(gameObject);
            }
            else
            {
                nums.SetValue(eaterValue, isEaterPositive);
            }
        }

        /// <summary>
        /// gap is the eater's magnitude minus the target's. If the laser side is smaller, all of
        /// its rods vanish and the positive side is set to the difference. Otherwise only as many
        /// laser rods vanish as the positive value, and the positive side is set to 0. Example: a
        /// positive eater 3 against a laser 5 vanishes 3 of the 5 rods and sets the eater to 0;
        /// ComputeValues later makes it a laser 2.
        /// </summary>
        private IEnumerator EatAnimation(IntegerNums eatableIntegerNums, Vector3 endPosition)
        {
            Vector3 initialEateablePosition = eatableIntegerNums.transform.position;
            yield return Move(eatableIntegerNums.transform, initialEateablePosition, endPosition, true);

            int gap = (int)(nums.Value - eatableIntegerNums.Value);

            if (!eatableIntegerNums.IsPositive)
            {
                if (gap > 0)
                {
                    eatableIntegerNums.laserDisplayer.MergeAnimation();
                }
                else
                {
                    eatableIntegerNums.laserDisplayer.MergeAnimation((int)nums.Value);
                    gap = 0;
                }
            }
            else
            {
                if (gap < 0)
                {
                    gap = -gap;
                    nums.laserDisplayer.MergeAnimation();
                }
                else
                {
                    nums.laserDisplayer.MergeAnimation((int)eatableIntegerNums.Value);
                    gap = 0;
                }
            }

            // Values change 0.65 s into the rod animation. The final 1 s wait adds a hold before
            // Eat continues.
            yield return new WaitForSeconds(0.65f);

            if (!eatableIntegerNums.IsPositive)
            {
                nums.SetValue(gap, nums.IsPositive);
            }
            else
            {
                eatableIntegerNums.SetValue(gap, eatableIntegerNums.IsPositive);
            }

            yield return new WaitForSeconds(1f);
        }

        public IEnumerator Move(Transform transform, Vector3 from, Vector3 to, bool global)
        {
            // Vector2.Distance ignores z. The move runs at 11 units per second, clamped to between
            // 0.4 and 0.8 s; for example, 5.5 units take 0.5 s and 2 units take 0.4 s.
            float duration = Vector2.Distance(from, to) / 11f;
            duration = Mathf.Clamp(duration, 0.4f, 0.8f);
            yield return AnimationUtils.Move(transform, from, to, duration, Ease.SineOut, global);
        }
    }
}
