/*
 * Default slot marker for an unfilled piece. The piece calls Compute once after building it, the
 * selection hooks do nothing, and CacheCenter, the end point of the filler's link line, is this
 * transform's position.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public class PzlPieceCacheBase : MonoBehaviour
    {
        public Vector3 CacheCenter => ComputeCAcheCenter();

        public virtual void Compute(PuzzlePieceBase _pzl)
        {

        }

        public virtual void OnSelected()
        {

        }

        public virtual void Selected()
        {

        }

        public virtual void EndSelected()
        {

        }

        protected virtual Vector3 ComputeCAcheCenter()
        {
            return transform.position;
        }
    }
}
