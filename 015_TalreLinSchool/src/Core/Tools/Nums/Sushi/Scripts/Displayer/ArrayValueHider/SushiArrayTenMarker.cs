/*
 * Draws a line after each full group of ten along both axes of a sushi array, whenever the
 * SushiDisplayer refreshes its view. Each refresh clears the old lines, splits both dimensions
 * into full tens and a remainder, and creates LineRenderers inside linesContainer. As an
 * IRotationActionNotifier it removes the lines when a rotation starts, and they return only on the
 * next refresh.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions;
using System.Collections.Generic;
using UnityEngine;
using static TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions.SushiArrayContextualRotator;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    /// <summary>
    /// Mark every group of ten.
    /// </summary>
    public class SushiArrayTenMarker : MonoBehaviour, IRotationActionNotifier
    {
        [SerializeField]
        private SushiDisplayer sushiDisplayer;

        [SerializeField]
        private LineRenderer linePrefabs;

        [SerializeField]
        private Transform linesContainer;

        [SerializeField]
        private float lineBorderOffset = 0.15f;
        [SerializeField]
        private Color lineColor = Color.white;

        List<LineRenderer> lines = new List<LineRenderer>();

        private void Awake()
        {
            sushiDisplayer.onViewRefreshed += OnDisplayerRefreshed;
        }

        private void ClearLines()
        {
            linesContainer.gameObject.ClearAllChild();
            lines.Clear();
        }

        private void OnDisplayerRefreshed(SushiDisplayer displayer, int multiplier, int multiplicand)
        {
            ClearLines();

            int count, rest;
            GetLinesParameters(multiplicand, out count, out rest);
            // Multiplicand lines are vertical and span the multiplier height; multiplier lines are
            // horizontal and span the multiplicand width.
            CreateLines(count, rest, multiplier, true);

            GetLinesParameters(multiplier, out count, out rest);
            CreateLines(count, rest, multiplicand, false);
        }

        private void GetLinesParameters(int value, out int count, out int rest)
        {
            // For 23 this gives count 2 and rest 3. An exact multiple moves its last ten into
            // rest, so 20 gives count 1 and rest 10, and 10 gives no lines, because no line sits
            // on the outer edge. Zero gives count -1, which also draws nothing.
            count = Mathf.FloorToInt(value / 10f);
            rest = value % 10;
            if (rest == 0)
            {
                count--;
                rest += 10;
            }
        }

        private void CreateLines(int count, int rest, float size, bool vertical)
        {
            int linePosition = rest;
            // Equals the original value whenever count and rest come from GetLinesParameters.
            int realSize = count * 10 + rest;
            for (int i = 0; i < count; i++)
            {
                var line = Instantiate(linePrefabs, Vector3.zero, Quaternion.identity, linesContainer);
                line.transform.localPosition = new Vector3(-0.5f, 0f, 0f);
                line.startColor = lineColor;
                line.endColor = lineColor;

                // Vertical lines count back from the far end, so 23 columns give x 20 and 10 and
                // leave the remainder last. Horizontal lines count up from the start, at y 3 and
                // 13 for 23 rows. Each line spans 0 to size, with inner points inset by
                // lineBorderOffset.
                if (vertical)
                    line.SetPositions(new Vector3[] { new Vector3(realSize - linePosition, 0), new Vector3(realSize - linePosition, lineBorderOffset), new Vector3(realSize - linePosition, size - lineBorderOffset), new Vector3(realSize - linePosition, size) });
                else
                    line.SetPositions(new Vector3[] { new Vector3(0, linePosition), new Vector3(lineBorderOffset, linePosition), new Vector3(size - lineBorderOffset, linePosition), new Vector3(size, linePosition) });
                lines.Add(line);

                linePosition += 10;
            }
        }

        private void OnDestroy()
        {
            if (sushiDisplayer)
                sushiDisplayer.onViewRefreshed -= OnDisplayerRefreshed;
        }

        public void StartRotation()
        {
            ClearLines();
        }

        public void RotationComplete()
        {

        }
    }
}
