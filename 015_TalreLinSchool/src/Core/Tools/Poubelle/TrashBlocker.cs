/*
 * A drag spot that keeps whatever is dragged over it away from the trash. Entering or staying
 * blocks the element on the Trash, and leaving unblocks it. The Trash comes from the inspector or,
 * failing that, the first one FindObjectOfType returns. With none found, the spot hooks nothing
 * up.
 */
namespace TalreLin.School.Core.Tools.Poubelle
{
    using UnityEngine;

    public class TrashBlocker : DrageableSpot<MonoBehaviour>
    {
        [SerializeField] private Trash trash;

        private void Start()
        {
            if (this.trash == null)
            {                
                this.trash = FindObjectOfType<Trash>();
            }

            if (this.trash != null)
            {
                this.m_OnEnter += this.trash.BlockElements;
                this.m_OnStay += this.trash.BlockElements;
                this.m_OnExit += this.trash.UnlockElements;
            }
           

        }
        private void OnDestroy()
        {
            if (this.trash != null)
            {
                this.m_OnEnter -= this.trash.BlockElements;
                this.m_OnStay -= this.trash.UnlockElements;
                this.m_OnExit -= this.trash.UnlockElements;
            }
        }
    }
}
