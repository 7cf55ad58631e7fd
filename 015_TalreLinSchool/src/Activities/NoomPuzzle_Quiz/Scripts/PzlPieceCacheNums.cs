/*
 * Marks an unfilled piece with a number object made from a prefab. The object shows the piece's
 * Value at its mesh center and is turned 90 degrees for wide pieces. CacheCenter returns that
 * object's position, so Compute must run first.
 */
using UnityEngine;
using TalreLin.School.Core.Valuables.Scripts;
using Zenject;
using TalreLin.School.Core.Tools.Nums.Scripts;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public class PzlPieceCacheNums : PzlPieceCacheBase
    {
        [SerializeField] private ValuableNums numValuablePrefab;

        [Inject] private IInstantiator instantiator;

        private ValuableNums currentNum;
        public override void Compute(PuzzlePieceBase puzzlePiece)
        {
            var bounds = puzzlePiece.PzlPiece.BoundsRender(true);
            currentNum = instantiator.InstantiatePrefab(numValuablePrefab).GetComponent<ValuableNums>();
            currentNum.SetValue(puzzlePiece.Value, 1000f);
            currentNum.transform.position = bounds.center;
            // Parenting after positioning keeps the world position, so the number stays at the
            // bounds center.
            currentNum.transform.parent = transform;
            if (bounds.size.x > bounds.size.y)
            {
                currentNum.transform.Rotate(Vector3.forward, 90f);
            }

        }

        protected override Vector3 ComputeCAcheCenter()
        {
            return currentNum.transform.position;
        }
    }
}
