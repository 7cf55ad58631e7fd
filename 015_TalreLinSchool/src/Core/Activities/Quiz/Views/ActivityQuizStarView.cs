/*
 * Shows one result star. Achieve fires the animator's "achieve" trigger. Achieved reads whether
 * the star object is active in the hierarchy, and setting it jumps the animator to the matching
 * state and turns the object on or off.
 */
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Activities.Quiz.Views
{
    public class ActivityQuizStarView : View
    {
        [SerializeField] private GameObject star;
        [SerializeField] private Animator animator;

        public void Achieve()
        {
            animator.SetTrigger("achieve");
        }

        public bool Achieved
        {
            get { return star.gameObject.activeInHierarchy; }
            set
            {
                animator.Play(value ? "Achieved" : "Unachieved");
                star.gameObject.SetActive(value);
            }
        }
    }
}
