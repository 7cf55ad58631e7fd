/*
 * In Awake, registers this object's Touchable with the assigned Trash as a blocked element, and
 * quietly skips when either one is missing.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Poubelle
{
    public class TrashTouchableBlocker : MonoBehaviour
    {
        [SerializeField] private Trash trash = null;

        private void Awake()
        {
            Touchable touchable = GetComponent<Touchable>();
            if (trash != null && touchable != null)
            {
                trash.BlockElements(touchable);
            }
        }
    }
}
