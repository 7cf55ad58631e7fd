/*
 * Moves a numbered character tile across the screen in one of thirteen lanes, optionally bouncing
 * vertically, until it passes the far edge and destroys itself. SetupTile, reached through Init or
 * InitEmpty, mirrors the tile if asked, picks a lane away from the last one stored on the
 * SuperPolice object, places it just off the entry side and starts the walk, run or car animation.
 * Movement pauses while the game has not started or the tile is idle. The player controller
 * reports clicks through OnClickTile, which passes each on once through onClickTileEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.MultWario.SuperPolice
{
    public class SuperPolice_Tile : MonoBehaviour
    {
        #region Variables 

        private BoxCollider2D myCol;

        public enum MoveModes
        {
            walk,
            Idle,
            run,
            inCar
        }
        [SerializeField]
        private MoveModes moveMode = MoveModes.walk;

        [SerializeField]
        private float maxYPoint = 120;

        private RectTransform myRectTransform;
        private SuperPolice main;

        [SerializeField]
        private Text text_Number;

        private float speed;
        private float outOfScreenXPoint = 410;
        private float direction = 1;
        private float ySpeed;
        private Animator myAnimator;

        [SerializeField]
        private ParticleSystem fxDisapear;

        [SerializeField]
        private ParticleSystem fxKick;

        [SerializeField]
        private Transform hatGroup;
        [SerializeField]
        private GameObject prisonerHat;
        [SerializeField]
        private GameObject[] hats;
        [SerializeField]
        private Color color_textPrisoner;

        [SerializeField]
        private GameObject p_viseur;
        private Animator viseurAnimator;
        bool isActiveViseur;

        public event Action onMoveOutEvent;
        public event Action onClickTileEvent;
        #endregion
        #region Mains

        void Awake()
        {
            myRectTransform = GetComponent<RectTransform>();
            main = FindObjectOfType<SuperPolice>();
            myAnimator = GetComponent<Animator>();
            myCol = GetComponent<BoxCollider2D>();
            // Adding the collider width keeps the tile fully off screen at spawn and at removal; a
            // 100-wide collider moves both limits to ±510.
            outOfScreenXPoint += myCol.size.x;
            // Only non-car tiles cache the viseur animator that FixedUpdate triggers after
            // ActiveViseur.
            if(moveMode != MoveModes.inCar)
            {
                viseurAnimator = p_viseur.GetComponent<Animator>();
            }
        }

        public void Init(int num, float _speed, MoveModes? mode = null, bool changeDir = false, bool _isPrisoner = false, bool moveY = false, bool createHat = false)
        {
            text_Number.text = num.ToString();
            SetupTile(_speed, mode, changeDir, _isPrisoner, moveY, createHat);
        }

        public void InitEmpty(float _speed, MoveModes? mode = null, bool changeDir = false, bool _isPrisoner = false, bool _moveY = false, bool createHat = false)
        {
            // With the collider off, the player controller's raycast cannot hit this tile, and its
            // number is hidden.
            myCol.enabled = false;
            text_Number.gameObject.SetActive(false);
            SetupTile(_speed, mode, changeDir, _isPrisoner, _moveY, createHat);
        }

        private void SetupTile(float _speed, MoveModes? _moveMode, bool changeDir, bool _isPrisoner, bool moveY, bool createHat)
        {
            if (changeDir)
            {
                ChangeDirection();
            }

            if (_isPrisoner)
            {
                CreateHat(true);
            }
            myAnimator.SetBool("is_prisoner", _isPrisoner);
            if (_isPrisoner)
            {
                text_Number.color = color_textPrisoner;
            }
            var xPos = -outOfScreenXPoint * direction;
            // Lanes run from 0 to 12, and a lane within 2 of the previous tile's lane is redrawn;
            // after lane 5 only 0-2 and 8-12 are accepted, and at least eight lanes always remain.
            var yCase = UnityEngine.Random.Range(0, 13);

            while (Mathf.Abs(yCase - main.GetTileLastYCase()) <= 2)
            {
                yCase = UnityEngine.Random.Range(0, 13);
            }

            main.SetTileLastYCase(yCase);

            // Lanes span maxYPoint down to -maxYPoint in twelve steps; with 120 each step is 20,
            // so lane 0 is y 120, lane 6 is 0 and lane 12 is -120.
            var yPos = maxYPoint - maxYPoint * 2 / 12 * yCase;

            myRectTransform.anchoredPosition = new Vector2(xPos, yPos);

            // Must come before the vertical speed below, because ChangeMoveMode stores the speed
            // that ySpeed is derived from.
            ChangeMoveMode(_moveMode != null ? _moveMode.Value : moveMode, _speed);

            // Integer Range excludes its maximum, so this is -1 or 0, an even chance of starting
            // downward or upward at a third of the horizontal speed.
            var randomMove = UnityEngine.Random.Range(-1, 1);

            if (moveY)
            {
                this.ySpeed = randomMove < 0 ? -speed / 3 : speed / 3;
            }

            // Prisoners already got the prisoner hat above, so a random hat goes only to
            // non-prisoners.
            if (!_isPrisoner & createHat)
            {
                CreateHat(false);
            }


        }

        public void ActiveViseur()
        {
            isActiveViseur = true;
        }
        public void ChangeDirection()
        {
            transform.eulerAngles = new Vector2(0, -transform.eulerAngles.y - 180);
            text_Number.transform.eulerAngles = new Vector2(0, -text_Number.transform.eulerAngles.y - 180);
            direction = -direction;
        }

        public void ChangeMoveMode(MoveModes _mode, float _speed = 0)
        {
            // A speed of 0 or less keeps the previous speed, so callers can change only the mode.
            if (_speed > 0)
            {
                speed = _speed;
            }

            // Walking faster than 300 is shown as running.
            if (_mode == MoveModes.walk && speed > 300)
            {
                _mode = MoveModes.run;
            }

            moveMode = _mode;

            if (moveMode != MoveModes.Idle)
            {
                // The trigger is the enum name, such as walk, run or inCar; Idle plays nothing
                // here because StopMove sets idle itself.
                PlayAnimation(Enum.GetName(typeof(MoveModes), moveMode));
            }
        }

        public void StopMove(bool disableCol = true)
        {
            if (disableCol)
            {
                GetComponent<Collider2D>().enabled = false;
            }

            PlayAnimation("idle");
            moveMode = MoveModes.Idle;
        }

        void FixedUpdate()
        {
            // Only the exit side is tested, since a new tile sits exactly at -outOfScreenXPoint on
            // its entry side.
            if (direction > 0 && myRectTransform.anchoredPosition.x > outOfScreenXPoint || (direction < 0 && myRectTransform.anchoredPosition.x < -outOfScreenXPoint))
            {
                if (onMoveOutEvent != null)
                {
                    onMoveOutEvent();
                }

                Destroy(gameObject);
                return;
            }

            // Shows the viseur once the tile is 100 units past -outOfScreenXPoint, then clears the
            // flag so the trigger is set once per ActiveViseur call.
            if (isActiveViseur && myRectTransform.anchoredPosition.x > -outOfScreenXPoint + 100)
            {
                p_viseur.SetActive(true);
                viseurAnimator.SetTrigger("active");
                isActiveViseur = false;
            }

            if (!main.gameStart || moveMode == MoveModes.Idle)
            {
                return;
            }
            if (ySpeed != 0)
            {
                // The bounce reverses at ±maxYPoint and keeps a magnitude of a third of the speed.
                if (myRectTransform.anchoredPosition.y > maxYPoint)
                {
                    ySpeed = -speed / 3;

                }
                else if (myRectTransform.anchoredPosition.y < -maxYPoint)
                {
                    ySpeed = speed / 3;
                }
            }
            myRectTransform.anchoredPosition += new Vector2(speed * direction * Time.deltaTime, ySpeed * Time.deltaTime);
        }
        #endregion
        #region Click method 
        public void OnClickTile()
        {
            if (!main.gameStart)
            {
                return;
            }
            // The handler is cleared after the call, so only the first click during the game is
            // reported.
            if (onClickTileEvent != null)
            {
                onClickTileEvent();
            }
            onClickTileEvent = null;
        }
        #endregion
        #region Feedbacks 
        public void PlayAnimation(string trigger)
        {
            myAnimator.SetTrigger(trigger);
        }

        public void Kick()
        {
            StartCoroutine(KickCoroutine());
        }

        System.Collections.IEnumerator KickCoroutine()
        {
            PlayAnimation("kick");
            yield return new WaitForSeconds(.05f);
            fxKick.Play();
        }

        public void PlayTransformPrisonerFeedback()
        {
            fxDisapear.Play();

            myAnimator.SetBool("is_prisoner", true);
            PlayAnimation("idle");
            text_Number.color = color_textPrisoner;
            // Existing hats are removed so that the prisoner hat is the only one left.
            if(hatGroup.childCount > 0)
            {
                foreach (Transform child in hatGroup)
                {
                    Destroy(child.gameObject);
                }
            }
            CreateHat(true);
            MultWario_SoundManager.PlaySoundInTarget(gameObject, MultWario_SoundManager.Sources.Au_DropObj);
        }

        private void CreatePrisonerHat()
        {
            var hat = Instantiate(prisonerHat);
            hat.transform.SetParent(hatGroup, false);
        }

        private void CreateHat(bool isPrisoner)
        {
            GameObject _hat = null;
            if (isPrisoner)
            {
                _hat = prisonerHat;
            }
            else
            {
                // Integer Range excludes hats.Length, so any entry of hats can be picked.
                var random = UnityEngine.Random.Range(0, hats.Length);
                _hat = hats[random];
            }

            var hat = Instantiate(_hat);
            hat.transform.SetParent(hatGroup, false);
        }
        #endregion
    }
}
