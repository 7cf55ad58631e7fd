/*
 * Flies a gold coin to a target transform. Init stores the target, its Animator and a callback,
 * and FixedUpdate moves the coin at pickSpeed. Within 0.1 units, PickGold plays a sound, fires the
 * target's addscore trigger, runs the callback, hides the image and destroys the coin 0.2 s later.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.MultWario.Pancake
{
    public class Pancake_Gold : MonoBehaviour
    {
        private Transform targetGold;
        private Animator acGold;

        [SerializeField] float pickSpeed;
        
        private System.Action moveFinishedAction;

        private bool startPick;

        public void Init(Transform target, System.Action action)
        {
            startPick = true;
            targetGold = target;
            acGold = target.GetComponent<Animator>();
            moveFinishedAction = action;
        }

        void FixedUpdate()
        {
            if (startPick)
            {
                transform.position = Vector2.MoveTowards(transform.position, targetGold.position, pickSpeed * Time.deltaTime);
                if(Vector2.Distance(transform.position, targetGold.position) < 0.1f) PickGold();
            }
        }

        void PickGold()
        {
            // Cleared first, so the pick happens only once even though the coin lingers for 0.2 s.
            startPick = false;
            MultWario_SoundManager.PlaySoundInTarget(gameObject, null, null, false, null);
            acGold.SetTrigger("addscore");
            if (moveFinishedAction != null) moveFinishedAction();
            GetComponent<Image>().enabled = false;
            Destroy(gameObject, 0.2f);
        }
    }
}
