/*
 * Marks an object TrashCan can remove. TrashCan skips it while IsDragging is true, and Trash
 * destroys it only once.
 */
using UnityEngine;

namespace VALROVIA.MultWario
{
    public class Trashable : MonoBehaviour
    {
        public bool IsDeleted { get; set; }
        public bool IsDragging { get; set; }

        public virtual void Trash()
        {
            if (IsDeleted)
            {
                return;
            }

            // Set before Destroy, which takes effect at frame end, so a second Trash call in the
            // same frame returns early.
            IsDeleted = true;

            Destroy(gameObject);
        }
    }
}
