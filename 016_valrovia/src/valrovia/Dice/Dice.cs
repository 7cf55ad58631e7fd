/*
 * Controls one physics die: throwing it, freezing it, marking it for deletion and shrinking it
 * away. Roll pushes the rigidbody with an explosion force centred below it and spins it with a
 * random torque. Freeze changes its mass and material so that other dice barely move while one die
 * is thrown. The owner polls CheckRollFinished once per physics step, and it reports true once the
 * die's speed has stayed low across a short sliding window. SetDiceStatus drives the delete-circle
 * animator, and Update holds that circle at a fixed rotation while the die is in Edit status.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace VALROVIA.Dice
{
    [RequireComponent(typeof(Rigidbody))]
    public class Dice : MonoBehaviour
    {
        private Rigidbody rigidbody;

        [SerializeField] private Animator deleteCircleAnimator;

        /// <summary>
        /// Holds the most recent speed samples for CheckRollFinished: two between calls, three
        /// while a call is deciding.
        /// </summary>
        private List<float> magnitudeList = new List<float>();
        private DiceStatus status;

        public event System.Action<Dice> onDestroyAction;

        [SerializeField] private float rollForce;
        [SerializeField] private float launchForce;

        [SerializeField] private MeshRenderer meshRenderer;
        [SerializeField] private Material normalMat;
        [SerializeField] private Material freezeMat;

        private void Awake()
        {
            rigidbody = GetComponent<Rigidbody>();
        }

        void Update()
        {
            if (status == DiceStatus.Edit)
                deleteCircleAnimator.transform.eulerAngles = new Vector3(-90, 0, 0);
        }

        public void SetDiceStatus(DiceStatus _status)
        {
            status = _status;

            deleteCircleAnimator.SetTrigger(status == DiceStatus.Edit ? "show" : "hide");
        }

        internal void Roll(bool isExplose)
        {
            // In explode mode the explosion centre shifts by up to 0.1 on x and z, so the die
            // drifts sideways as well as up; otherwise the centre sits straight below the die at
            // y=0.
            float xModif = Random.Range(-0.1f, 0.1f);
            float zModif = Random.Range(-0.1f, 0.1f);
            if (!isExplose)
            {
                xModif = 0;
                zModif = 0;
            }

            rigidbody.AddExplosionForce(launchForce,
                new Vector3(transform.position.x + xModif, 0, transform.position.z + zModif), 2);

            // Random.Range with ints excludes the maximum, so this gives 0 or 1 and then becomes
            // -1 or 1. Likewise each torque axis below gets 3 or 4.
            int randomSign = Random.Range(0, 2);
            if (randomSign == 0) randomSign = -1;
            rigidbody.AddTorque(
                new Vector3(
                    Random.Range(3, 5),
                    Random.Range(3, 5),
                    Random.Range(3, 5)) * rollForce * randomSign);
        }

        internal void Freeze(bool freeze)
        {
            // A frozen die weighs 100 against a normal 1.5, so a rolling die that hits it hardly
            // moves it.
            rigidbody.mass = freeze ? 100 : 1.5f;
            meshRenderer.material = freeze ? freezeMat : normalMat;
        }

        public void Destroy()
        {
            transform.DOScale(Vector3.zero, 0.15f).SetEase(Ease.OutBounce);
            // The GameObject is destroyed after 0.2s, which lets the 0.15s shrink tween finish
            // first.
            UnityEngine.Object.Destroy(this.gameObject, 0.2f);
        }

        public bool CheckRollFinished()
        {
            bool isFinished = true;

            magnitudeList.Add(rigidbody.velocity.magnitude);

            // No decision is made until three samples exist, so the first two calls of a roll
            // always return false.
            if (magnitudeList.Count < 3)
            {
                return false;
            }

            // The roll counts as finished only when every sample in the window is at most 0.1. For
            // example, samples 0.5, 0.08, 0.05 are not finished; the next call drops the 0.5 and
            // adds a new sample.
            foreach (float m in magnitudeList.Where(m => (m > 0.1f)))
                isFinished = false;

            // Dropping the oldest sample keeps the window at three samples per decision.
            magnitudeList.RemoveAt(0);

            if (isFinished)
            {
                // The window is emptied so the next roll collects its samples from scratch.
                magnitudeList.Clear();
            }

            return isFinished;
        }
    }
}
