/*
 * Places every direct child at a computed local position: its index within a line times increment,
 * plus the line number times lineIncrement, with random jitter on each part. Update relays the
 * children out only while autoUpdate is on and some setting or the child count differs from the
 * copies saved at the last layout. OnValidate calls Update, so edits in the inspector take effect.
 * The jitter is drawn again on every layout, so each relayout moves the children to new random
 * spots.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace TalreLin.School.Core.Layouts
{
    public class LinearDistributor : MonoBehaviour, IDistributor
    {
        public bool autoUpdate = true;
        public bool AutoUpdate { get { return autoUpdate; } set { autoUpdate = value; } }
        public Vector3 increment = Vector3.zero;
        public Vector3 variance = Vector3.zero;
        public int maxItemsPerLine = 0;

        /// <summary>
        /// Partial lines are not counted. With 7 children and 3 per line, this gives floor(7 / 3) =
        /// 2.
        /// </summary>
        public int LineCount { get { return Mathf.FloorToInt(transform.childCount / (float)maxItemsPerLine); } }

        public Vector3 lineIncrement = Vector3.zero;
        public Vector3 lineVariance = Vector3.zero;

        private Vector3 incrementOld = Vector3.zero;
        private Vector3 varianceOld = Vector3.zero;
        private Vector3 lineVarianceOld = Vector3.zero;
        private Vector3 lineIncrementOld = Vector3.zero;

        private int childCount = 0;
        private int maxItemsPerLineOld = 0;

        public Vector3 GetPosition(int i)
        {
            var line = maxItemsPerLine > 0 ? i / maxItemsPerLine : 0;
            var count = line == 0 ? i : i % maxItemsPerLine;
            var linePos = new Vector3(line * lineIncrement.x, line * lineIncrement.y, line * lineIncrement.z);

            // The line jitter is drawn for each item, not once per line, so items on the same line
            // get different line offsets.
            linePos.x += Random.Range(-lineVariance.x, lineVariance.x);
            linePos.y += Random.Range(-lineVariance.y, lineVariance.y);
            linePos.z += Random.Range(-lineVariance.z, lineVariance.z);

            var position = new Vector3(linePos.x + increment.x*count, linePos.y + increment.y*count, linePos.z + increment.z*count);
            position.x += Random.Range(-variance.x, variance.x);
            position.y += Random.Range(-variance.y, variance.y);
            position.z += Random.Range(-variance.z, variance.z);
            return position;
        }

        /// <summary>
        /// Every child is placed again, starting from index 0 in hierarchy order.
        /// </summary>
        public void UpdateLayout(int fromIndex = -1)
        {
            var i = 0;
            foreach (Transform child in transform)
            {
                child.localPosition = GetPosition(i);
                ++i;
            }
        }

        public void Update()
        {
            if (autoUpdate)
                if (Different(increment, incrementOld) || Different(variance, varianceOld) || Different(lineIncrement, lineIncrementOld) || Different(lineVariance, lineVarianceOld) || childCount != transform.childCount || maxItemsPerLineOld != maxItemsPerLine)
                {
                    UpdateLayout();
                    incrementOld.Set(increment.x, increment.y, increment.z);
                    varianceOld.Set(variance.x, variance.y, variance.z);
                    lineIncrementOld.Set(lineIncrement.x, lineIncrement.y, lineIncrement.z);
                    lineVarianceOld.Set(lineVariance.x, lineVariance.y, lineVariance.z);
                    maxItemsPerLineOld = maxItemsPerLine;
                    childCount = transform.childCount;
                }
        }

        private bool Different(Vector3 v1, Vector3 v2)
        {
            // Components are compared exactly, which is stricter than Vector3's == operator, since
            // that one is approximate.
            return v1.x != v2.x || v1.y != v2.y || v1.z != v2.z;
        }

        private void OnValidate()
        {
            Update();
        }
    }
}
