/*
 * Fills the host sticker's StickerCollection with every other sticker that carries all the
 * configured tags, ordered by name and laid out in a grid. The collection is emptied again when
 * this component is disabled. The host must also have a StickerCollection component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Stickers.Components
{
    public class StickerCollectionSpawner : StickerComponent, IStickerInitializer
    {
        [SerializeField]
        private List<string> tags;

        [SerializeField]
        private int columns;

        [SerializeField]
        private Vector2 increment;

        [SerializeField]
        private Vector2 offset;

        private Sticker sticker;

        public void Initialize(Sticker sticker, IEnumerable<Sticker> others)
        {
            this.sticker = sticker;

            var stickerCollection = sticker.GetComponent<StickerCollection>();

            var collection = others
                .Where(o => o.Tags.Intersect(tags).Count() == tags.Count)
                .OrderBy(i => i.name);

            // Cleared first, so Add's duplicate check does not throw when Initialize runs again.
            stickerCollection.Clear();

            int i = 0;
            foreach (var element in collection)
            {
                // Fills rows left to right, moving down one row at a time. With 3 columns, index 4
                // lands at column 1, row 1, which is position (offset.x + increment.x, offset.y -
                // increment.y). columns must be positive.
                int offsetX = i % columns;
                int offsetY = i / columns;
                stickerCollection.Add(
                    element, 
                    new Vector2(offset.x + increment.x * offsetX, offset.y - increment.y * offsetY)
                );
                i++;
            }
        }

        private void OnDisable()
        {
            if(sticker)
            {
                sticker.GetComponent<StickerCollection>().Clear();
            }
        }
    }
}
