/*
 * Drives a numbered UI car horizontally, either in from the side at a target tile's height or from
 * a given start point, and reports through one-shot events when it overlaps the target
 * horizontally or leaves the screen. KickOut replaces the exit with a scripted sequence: the
 * target tile turns and kicks, the car flies back up spinning, and the tile then resumes walking.
 * Only the GameObject overload of Init sets target, which both the touch event and KickOut read.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.MultWario.SuperPolice
{
    public class SuperPolice_PoliceCar : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        Text text_tableNumber;

        bool startMove = false;
        bool isKickOut = false;

        float mySpeed = 1100f;
        float direction = 1f;
        float ySpeed;
        float rotSpeed;
        public event Action onTouchTargetAction;
        public event Action onMoveOutAction;
        Animator myAnimator;
        RectTransform myRectTransform;
        GameObject target;
        #endregion
        #region Mains

        void Awake()
        {
            myAnimator = GetComponent<Animator>();
            myRectTransform = GetComponent<RectTransform>();
        }

        public void Init(int num, GameObject _target, bool changeDir = false)
        {
            SetupCar(num, changeDir);
            target = _target;
            // Placed after SetupCar because changeDir may negate direction first: direction 1
            // starts at x -530, direction -1 at x 530.
            myRectTransform.anchoredPosition = new Vector2(-530 * direction, target.GetComponent<RectTransform>().anchoredPosition.y);
        }
        public void Init(int num, Vector2 startPos, bool changeDir = false)
        {
            SetupCar(num, changeDir);
            myRectTransform.anchoredPosition = startPos;
        }
        private void SetupCar(int num, bool changeDir)
        {
            text_tableNumber.text = num.ToString();
            if (changeDir)
            {
                ChangeDirection();
            }
            startMove = true;
            PlayAnimation("drive");

        }

        public void ChangeSpeed(float speed)
        {
            mySpeed = speed;
        }
        void ChangeDirection()
        {
            // Negating the y angle and subtracting 180 mirrors the car: 0 becomes 180, and the
            // next call brings it back to 0.
            transform.eulerAngles = new Vector2(0, -transform.eulerAngles.y - 180);
            text_tableNumber.transform.eulerAngles = new Vector2(0, -text_tableNumber.transform.eulerAngles.y - 180);
            direction = -direction;
        }
        void PlayAnimation(string trigger)
        {
            myAnimator.SetTrigger(trigger);
        }

        void FixedUpdate()
        {
            if (!startMove)
            {
                return;
            }
            // Once kicked out, the ±530 exit check is skipped and only the delayed Destroy in the
            // kick sequence removes the car.
            if(!isKickOut)
            {
                if (direction > 0 && myRectTransform.anchoredPosition.x > 530 || (direction < 0 && myRectTransform.anchoredPosition.x < -530))
                {
                    if (onMoveOutAction != null)
                    {
                        onMoveOutAction();
                        onMoveOutAction = null;
                    }
                    Destroy(gameObject);
                    return;
                }

            }


            // x is scaled by deltaTime, but ySpeed is added unscaled on each physics step, and
            // rotSpeed likewise turns a fixed number of degrees per step.
            myRectTransform.anchoredPosition += new Vector2(mySpeed * direction * Time.deltaTime, ySpeed);

            if (rotSpeed != 0)
            {
                transform.Rotate(new Vector3(0, 0, rotSpeed));

            }

            if (onTouchTargetAction != null && target != null)
            {
                // Fires once the centres are within half the car's width; a 200-wide car touches a
                // target at x 0 anywhere from x -100 to 100. Clearing the handler keeps it to one
                // call.
                if (Mathf.Abs(target.GetComponent<RectTransform>().anchoredPosition.x - myRectTransform.anchoredPosition.x) <= myRectTransform.rect.width / 2)
                {
                    onTouchTargetAction();
                    onTouchTargetAction = null;
                }
            }

        }

        #endregion
        #region Feedbacks 

        public void KickOut()
        {
            // isKickOut is never reset, so the sequence runs at most once per car.
            if (isKickOut)
            {
                return;
            }

            isKickOut = true;
            StartCoroutine(KickOutCoroutine());
        }

        IEnumerator KickOutCoroutine()
        {
            PlayAnimation("idle");

            MultWario_SoundManager.StopSoundInTarget(gameObject);
            var tileScript = target.GetComponent<SuperPolice_Tile>();
            tileScript.ChangeDirection();
            tileScript.Kick();
            yield return new WaitForSeconds(0.05f);
            MultWario_SoundManager.PlaySoundInTarget(target, MultWario_SoundManager.Sources.Au_Slap);
            // The car reverses with 100 more speed, rising 30 units and spinning 70 degrees each
            // physics step.
            mySpeed += 100;
            direction = -direction;
            ySpeed = 30;
            rotSpeed = 70;


            yield return new WaitForSeconds(.3f);
            tileScript.ChangeDirection();
            // Passing speed 0 keeps the tile's current speed.
            tileScript.ChangeMoveMode(SuperPolice_Tile.MoveModes.walk, 0);
            Destroy(gameObject, .2f);
        }
        #endregion
    }
}
