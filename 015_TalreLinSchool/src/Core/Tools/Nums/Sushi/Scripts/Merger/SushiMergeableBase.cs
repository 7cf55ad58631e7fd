/*
 * Shared state for anything that can merge: a multiplier and multiplicand starting at 1 by 1, an
 * orientation, a division flag and the spot the piece currently occupies. Subclasses override the
 * value, orientation, center and merge hooks; the base Merge only waits one frame and GetCenter
 * returns the origin.
 */
using System.Collections;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger
{
    public class SushiMergeableBase : MonoBehaviour
    {
        [SerializeField] protected int m_Multiplier = 1;
        [SerializeField] protected int m_Multiplicand = 1;

        public SushiMergeableOrientation mergeableOrientation;

        [SerializeField] protected bool isDivision;

        public GameObject CurrentSpot => currentSpot;
        private GameObject currentSpot;

        public virtual SushiMergeableOrientation Orientation { get { return mergeableOrientation; } }

        /// <summary>
        /// Holds the merger GameObject that has claimed this piece, or null when none has; mergers
        /// read it to decide which side may merge.
        /// </summary>
        public virtual void SetCurrentSpot(GameObject _currentSpot)
        {
            currentSpot = _currentSpot;
        }

        public virtual void SetOrientation(SushiMergeableOrientation _orientation)
        {
            mergeableOrientation = _orientation;
        }

        public bool IsDivision => isDivision;
        public int Multiplier => m_Multiplier;
        public int Multiplicand => m_Multiplicand;

        public virtual void SetValues(int _multiplier, int _multiplicand)
        {
            m_Multiplier = _multiplier;
            m_Multiplicand = _multiplicand;
        }

        public virtual IEnumerator Merge(SushiMergeableBase _mergeable, MergerOrientation _orientation)
        {
            yield return null;
        }

        public virtual Vector3 GetCenter()
        {
            return Vector3.zero;
        }
    }
}
