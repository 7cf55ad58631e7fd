/*
 * Passes when the free-standing Nums, read left to right, equal the configured list and their
 * combined bounds sit inside the scanner's bounds. The scanner area comes from a ResizableBox if
 * the scene has one, otherwise from a Scanner; with neither, the check fails. The combined bounds
 * are measured by parenting the Nums under a temporary object and then releasing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALROVIA.Achievements;
using TalreLin.School.Core.Tools.DisplaceableTools.Scripts;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.OldScanner;
using UnityEngine;
using VALROVIA.Core.Math;
using Object = UnityEngine.Object;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementSequenceScanner : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField] private List<int> m_LValue = new List<int>();

        private Scanner m_Scan;

        public bool Evaluate()
        {
            bool result = false;

            Bounds scannerBounds = new Bounds();
            bool findScanner = false;

            // ResizableBox takes precedence over Scanner when both exist.
            ResizableBox resizableBox = FindObjectOfType<ResizableBox>();
            if (resizableBox != null)
            {
                scannerBounds = resizableBox.gameObject.BoundsRender();
                findScanner = true;
            }
            else
            {
                Scanner scr = FindObjectOfType<Scanner>();
                if (scr != null)
                {
                    scannerBounds = scr.gameObject.BoundsRender();
                    findScanner = true;
                }
            }

            if (findScanner)
            {
                List<Nums> numsList = FindObjectsOfType<Nums>().ToList();

                // Uses the same filtering and left-to-right order as the sequence achievement:
                // unit "Nums" and no parent.
                numsList.RemoveAll(Bx => Bx.GetUnit() != "Nums");
                numsList.RemoveAll(Bx => Bx.transform.parent != null);
                numsList.Sort(Compare);

                bool sameValues = false;
                if (numsList.Count == m_LValue.Count)
                {
                    sameValues = true;
                    for (int i = 0; i < m_LValue.Count; i++)
                    {
                        if (numsList[i].IntValue != m_LValue[i])
                        {
                            sameValues = false;
                            break;
                        }
                    }
                }

                if (sameValues)
                {
                    // This temporary parent is used only to measure the group's bounds with
                    // BoundsRender.
                    GameObject go = new GameObject();

                    for (int i = 0; i < numsList.Count; i++)
                    {
                        numsList[i].transform.SetParent(go.transform);
                    }

                    Bounds sequenceBounds = go.BoundsRender();

                    for (int i = 0; i < numsList.Count; i++)
                    {
                        // The parent is reset to null, which every kept Nums had after the filter.
                        // This must happen before Destroy so the Nums are not destroyed along with
                        // the temporary object.
                        numsList[i].transform.SetParent(null);
                    }

                    Destroy(go);

                    // Containment is checked only when the values already match.
                    result = IsScannerContainingNums(scannerBounds, sequenceBounds);
                }
            }

            return result;
        }

        /// <summary>
        /// Projects both bounds onto x and y, ignoring depth, and tests whether the sequence
        /// rectangle lies within the scanner rectangle. E.g. centre (0, 0) and size (4, 2) give
        /// Rect(-2, -1, 4, 2).
        /// </summary>
        public static bool IsScannerContainingNums(Bounds scannerBounds, Bounds sequenceBounds)
        {
            Rect scannerBox = new Rect(scannerBounds.center.x + -scannerBounds.size.x * 0.5f,
                scannerBounds.center.y + -scannerBounds.size.y * 0.5f, scannerBounds.size.x, scannerBounds.size.y);
            Rect sequenceBox = new Rect(sequenceBounds.center.x + -sequenceBounds.size.x * 0.5f,
                sequenceBounds.center.y + -sequenceBounds.size.y * 0.5f, sequenceBounds.size.x, sequenceBounds.size.y);

            return RectUtil.RectContainsRect(scannerBox, sequenceBox);
        }

        private int Compare(Nums noom1, Nums noom2)
        {
            return noom1.transform.position.x.CompareTo(noom2.transform.position.x);
        }
    }
}
