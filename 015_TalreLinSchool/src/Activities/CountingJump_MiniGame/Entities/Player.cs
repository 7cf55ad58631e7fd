/*
 * Holds per-player state for the jump game (numbers, death flags, color, flag and current
 * platform) and mirrors changes of color and flag to sprites during Update. StartJump clears
 * IsJumpReady and scales the jump animation speed to the requested duration, and JumpReady sets
 * the flag back. LookDown starts a timed look only when none is running. TriggerEnter marks a
 * trigger contact until LateUpdate. Reset restores defaults and re-enables the sprites hidden by
 * Explode.
 */
using TalreLin.Entities;
using System.Linq;
using Zenject;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Entities
{
    public class Player : EntityProperty
    {
        private int minJump = 1;
        private int maxJump = 10;

        public int     number;
        public int     numberChoice;
        public int     numberOver;
        public int     id;
        public bool    dead;
        public bool    suicide;
        public bool    flag;
        public Color   color;
        public string  colorTag;
        /// <summary>
        /// This starts as Color's all-zero default, so the first Update applies color unless color
        /// is also that default.
        /// </summary>
        private Color colorOld;
        private bool flagOld;

        [SerializeField]
        private ParticleSystem explosion;
        [SerializeField]
        private SpriteRenderer colorSprite;
        [SerializeField]
        private Transform flagTransform;

        public bool TriggerEnter { get; private set; }
        public bool IsJumpReady { get; private set; }

        private Animator animator;

        private float lookDownDuration;
        private float lookDownElapsed;
        private bool lookingDown;

        public int currentPlatform;

        public void Start()
        {
            animator = GetComponent<Animator>();
            UpdateFlag();
        }

        public void Update()
        {
            if (color != colorOld)
            {
                UpdateColor();
            }
            if (flag != flagOld)
            {
                UpdateFlag();
            }
            if (lookingDown)
            {
                lookDownElapsed += Time.deltaTime;
                // Time counts only while looking down, and LookDown returns false until this timer
                // runs out.
                if (lookDownElapsed > lookDownDuration)
                {
                    lookDownElapsed = 0;
                    lookingDown = false;
                }
            }
        }

        private void UpdateFlag()
        {
            flagTransform.gameObject.SetActive(flag);
            flagOld = flag;
        }

        private void UpdateColor()
        {
            colorOld = color;
            colorSprite.color = color;
        }

        public void Reset()
        {
            number = 0;
            numberChoice = 0;
            numberOver = 0;
            dead = false;
            suicide = false;
            flag = false;
            // Reset uses the animator set in Start, so it must not run before Start. It leaves id,
            // color, colorTag and the look-down timer untouched.
            var renderers =  this.GetComponentsInChildren<SpriteRenderer>().ToList();
            renderers.ForEach(s => s.enabled = true);

            animator.ResetTrigger("LookDown");
            currentPlatform = 0;
        }

        public void OnTriggerEnter(Collider collider)
        {
            TriggerEnter = true;
        }
        public void LateUpdate()
        {
            TriggerEnter = false;
        }

        public void Explode()
        {
            explosion.Play();
            var renderers = this.GetComponentsInChildren<SpriteRenderer>().ToList();
            renderers.ForEach(s => s.enabled = false);
        }

        public bool LookDown(float duration)
        {
            if (!lookingDown)
            {
                lookingDown = true;
                lookDownDuration = duration;
                animator.SetTrigger("LookDown");
                return true;
            }
            return false;
        }

        public void StartJump(float duration)
        {
            IsJumpReady = false;
            animator.SetTrigger("Jump");
            // A duration of 0.88 gives t = 2 and a speed of 0.5; a duration of 0.22 gives a speed
            // of 2.
            float t = duration / 0.44f;
            animator.SetFloat("JumpingSpeed", 1 / t);
        }

        public void JumpReady()
        {
            IsJumpReady = true;
        }

        public void SetMinMaxJump(int min, int max)
        {
            // Jumps default to a range of 1 to 10; values are stored as given, without checks.
            this.minJump = min;
            this.maxJump = max;
        }
        public int GetMinJump()
        {
            return minJump;
        }
        public int GetMaxJump()
        {
            return maxJump;
        }

        public class Factory : Factory<Player>
        {
        }
    }
}
