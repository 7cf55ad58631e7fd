/*
 * Clears the board on a double click. Clicks less than 0.7 seconds apart build a run, and from its
 * second click on, every tile in the main component's TileList is trashed. Grouped tiles go
 * through their group, once per group, and ungrouped tiles are trashed one by one. The pointer
 * enter and exit handlers are empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VALROVIA.WordProblem
{
    public class Trash : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {

        WorldProblemMain main;

        float lastClickTime;
        int clickCount;

        void Start()
        {
            main = FindObjectOfType<WorldProblemMain>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }


        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            float clickTime = eventData.clickTime;
            // Example: clicks at 1.0 and 1.5 give a count of 2 and clear the board; a click at 2.5
            // is 1.0 later and resets the count to 1.
            if (clickTime - lastClickTime < 0.7f)
                clickCount++;
            else
                clickCount = 1;

            lastClickTime = clickTime;

            if (clickCount >= 2)
            {
                // Groups and loose tiles are collected first and trashed only after the loop over
                // TileList has ended.
                List<ValueTileGroup> removeGrpomList = new List<ValueTileGroup>();
                List<ValueTileBase> removeTileList = new List<ValueTileBase>();
                foreach (ValueTileBase tile in main.TileList)
                {
                    if (tile.CurrentGroup != null)
                    {
                        if (!removeGrpomList.Contains(tile.CurrentGroup))
                            removeGrpomList.Add(tile.CurrentGroup);
                    }
                    else if (!removeTileList.Contains(tile))
                        removeTileList.Add(tile);
                }

                removeGrpomList.ForEach(g => g.Trash());
                removeTileList.ForEach(t => t.Trash());
                // clicked twice...destroy every tile
            }

        }

    }
}
