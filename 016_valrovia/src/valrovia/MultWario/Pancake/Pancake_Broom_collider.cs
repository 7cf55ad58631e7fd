/*
 * Trigger on the broom's child object. For every physics step it overlaps an object carrying
 * Pancake_Vomit, it plays the broom's sound and pushes that object with half the swipe force that
 * Pancake_MyController computes for the broom.
 */
using UnityEngine;

namespace VALROVIA.MultWario.Pancake
{
    public class Pancake_Broom_collider : MonoBehaviour
    {
        Pancake_MyController panCake_MyController
        {
            get
            {
                return FindObjectOfType<Pancake_MyController>();
            }
        }

        void OnTriggerStay2D(Collider2D collision)
        {
            if(collision.GetComponent<Pancake_Vomit>())
            {
                MultWario_SoundManager.PlaySoundInTarget(transform.parent.gameObject, null, null, true, null);
                collision.GetComponent<Rigidbody2D>().AddForce(panCake_MyController.GetSwipeForce(transform.parent.gameObject) / 2);
            }
        }
    }
}
