/*
 * Keeps a strip of saved drawing thumbnails as children of this object and reports which one the
 * user picks. Awake detaches and hides the template slot so it is not counted among the children.
 * AddItem clones the template for each new drawing, first destroying the oldest child when the
 * strip is full. A click looks up the slot's sibling index and raises
 * BitmapDrawingToolSaveSlotSelected with it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Scripts.UI
{
    public class BitmapDrawingToolSlotSaver : MonoBehaviour
    {
        public BitmapDrawingToolSlotSaverEvent BitmapDrawingToolSaveSlotSelected = new BitmapDrawingToolSlotSaverEvent();

        [SerializeField]
        private BitmapDrawingToolSlot templateSaveSlot;

        private void Awake()
        {
            templateSaveSlot.transform.SetParent(null);
            templateSaveSlot.gameObject.SetActive(false);
        }

        public void AddItem(Texture2D newDrawing, int maxSaveSlots)
        {
            // With maxSaveSlots at 0 or below, nothing is removed and the strip keeps growing.
            if (transform.childCount == maxSaveSlots && maxSaveSlots > 0)
            {
                Destroy(transform.GetChild(0).gameObject);
            }

            var newToolSlot = Instantiate(templateSaveSlot);
            newToolSlot.SetTexture(newDrawing);
            // A new slot is appended as the last child, so sibling order runs from oldest to
            // newest.
            newToolSlot.transform.SetParent(transform);
            newToolSlot.transform.localScale = Vector3.one;
            newToolSlot.gameObject.SetActive(true);

            newToolSlot.Clicked.AddListener(OnSlotClicked);
        }

        private void OnSlotClicked(BitmapDrawingToolSlot clickedSlot )
        {
            for (int index = 0; index < transform.childCount; index++)
            {
                if (transform.GetChild(index) == clickedSlot.transform)
                {
                    BitmapDrawingToolSaveSlotSelected.Invoke(index);
                    break;
                }
            }
        }
    }

    public class BitmapDrawingEvent : UnityEngine.Events.UnityEvent<Texture2D>
    {
    }
}
