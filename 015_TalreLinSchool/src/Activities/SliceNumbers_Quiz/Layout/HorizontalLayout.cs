/*
 * Spreads a GameObject's children evenly across the main camera's visible width and eases each one
 * toward its slot every frame. GenerateLayout takes a snapshot of the children and computes one
 * target per child. Update then moves only the x coordinate, and it rebuilds the snapshot first
 * whenever updateOnChildCountChange is set and the child count has changed. The targets and
 * entities lists stay parallel by index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.Layout
{
    public class HorizontalLayout : MonoBehaviour
    {
        [SerializeField] private float widthMarginPercentage;
        [SerializeField] private bool startAtTarget;
        [SerializeField] private bool updateOnChildCountChange;
        [SerializeField] private float speed = 0.2f;
        private int childCount;
        private List<Vector3> targets = new List<Vector3>();
        private List<Transform> entities = new List<Transform>();

        private void Start()
        {
        }

        private void Update()
        {
            // Until GenerateLayout has run, both lists are empty, so Update moves nothing.
            if (updateOnChildCountChange && childCount != transform.childCount)
            {
                GenerateLayout();
            }

            UpdateTargetPositions();
        }

        private void UpdateTargetPositions()
        {
            var i = 0;
            foreach (var entity in entities)
            {
                if (entity != null)
                {
                    // A fixed SmoothStep fraction covers part of the remaining gap each frame, so
                    // the motion slows as the child nears its target.
                    entity.SetX(Mathf.SmoothStep(entity.position.x, targets[i].x, speed));
                }
                i++;
            }
        }
        
        public void GenerateLayout()
        {
            targets.Clear();
            entities.Clear();
            var horizontalSize = Camera.main.orthographicSize * 2 * Camera.main.aspect;
            // With a width of 16, a margin of 0.1 and three children, the usable 12.8 splits into
            // four gaps of 3.2 and startX is -6.4, so the targets land at x -3.2, 0 and 3.2.
            var incrementX = (horizontalSize - horizontalSize * widthMarginPercentage * 2) / (transform.childCount + 1);
            var startX = horizontalSize * widthMarginPercentage - horizontalSize*0.5f;

            for (int i = 0; i < transform.childCount; i++)
            {
                targets.Add(new Vector3(startX + incrementX * (i+1), 0, 0));
                entities.Add(transform.GetChild(i));
                if (startAtTarget)
                {
                    transform.GetChild(i).position = targets[i];
                }
            }

            childCount = transform.childCount;
        }
    }
}
