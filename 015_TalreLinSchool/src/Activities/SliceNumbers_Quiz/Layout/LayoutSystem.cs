/*
 * Places a list of transforms in the main camera's view and, while update is true, eases them
 * toward computed targets every frame. Each Generate method first calls SetEntities, which copies
 * the transforms and resets targets to one zero vector per entity. It then fills one axis with
 * evenly spaced positions and leaves the other at zero, sets it to a random offset, or aligns
 * edges using per-entity sizes. UpdateTargetPositions relies on the targets and entities lists
 * staying parallel by index. SetTargets replaces the targets without touching the entities.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.Layout
{
    public class LayoutSystem : TalreLin.Entities.EntitySystem
    {
        [SerializeField] private float speed = 0.4f;
        [SerializeField] private bool update = true;
        [SerializeField] private float widthMarginPercentage;
        [SerializeField] private float heightMarginPercentage;
        [SerializeField] private bool startAtTarget;
        private List<Vector3> targets = new List<Vector3>();
        private List<Transform> entities = new List<Transform>();

        private void Update()
        {
            if (update)
            {
                UpdateTargetPositions();
            }
        }
        
        /// <summary>
        /// UpdateTargetPositions reads targets[i] for each entity, so a list shorter than entities
        /// makes Update throw.
        /// </summary>
        public void SetTargets(List<Vector3> targets)
        {
            this.targets.Clear();
            targets.ForEach(t => this.targets.Add(t));
        }

        /// <summary>
        /// The caller's list is copied, so later changes to it don't affect the layout. Axes that a
        /// Generate method leaves unset stay at 0, which is the view centre.
        /// </summary>
        public void SetEntities(List<Transform> entities)
        {
            this.entities.Clear();
            targets.Clear();
            entities.ForEach(e => this.entities.Add(e));
            entities.ForEach(e => targets.Add(Vector3.zero));
        }
        

        /// <summary>
        /// Each entity moves on x and y with a fixed SmoothStep fraction, and z is untouched. Null
        /// or destroyed entities are skipped but still advance the index.
        /// </summary>
        private void UpdateTargetPositions()
        {
            var i = 0;
            foreach (var entity in entities)
            {
                if (entity != null)
                {
                    entity.SetX(Mathf.SmoothStep(entity.position.x, targets[i].x, speed));
                    entity.SetY(Mathf.SmoothStep(entity.position.y, targets[i].y, speed));
                }
                i++;
            }
        }

        public void GenerateHorizontalCentered(List<Transform> entities)
        {
            SetEntities(entities);
            SetHorizontalUniformTargetPositions(targets);
        }

        public void GenerateVerticalCentered(List<Transform> entities)
        {
            SetEntities(entities);
            SetVerticalUniformTargetPositions(targets);
        }

        public void GenerateHorizontalScattered(List<Transform> entities)
        {
            SetEntities(entities);
            SetHorizontalUniformTargetPositions(targets);
            SetScatteredHeightPositions(targets);
        }
        
        public void GenerateVerticalScattered(List<Transform> entities)
        {
            SetEntities(entities);
            SetVerticalUniformTargetPositions(targets);
            SetScatteredWidthPositions(targets);
        }
        
        /// <summary>
        /// The tallest entity gets y 0, and each shorter one moves down by half the height
        /// difference. With heights 4 and 2, the shorter one gets y -1, so both bottoms meet at -2
        /// for centre-pivoted objects. An empty heights list makes Max throw.
        /// </summary>
        public void GenerateHorizontalBottomAligned(List<Transform> entities, List<float> heights)
        {
            SetEntities(entities);
            SetHorizontalUniformTargetPositions(targets);
            var max = heights.Max();
            var i = 0;
            foreach (var entity in entities)
            {
                var pos = targets[i];
                if (heights[i] == max)
                {
                    pos.y = 0;
                }
                else
                {
                    pos.y = -max*0.5f + heights[i]*0.5f;
                }

                targets[i] = pos;
                i++;
            }
        }
        
        /// <summary>
        /// This mirrors the bottom-aligned case: with heights 4 and 2, the shorter one gets y 1, so
        /// both tops meet at 2.
        /// </summary>
        public void GenerateHorizontalTopAligned(List<Transform> entities, List<float> heights)
        {
            SetEntities(entities);
            SetHorizontalUniformTargetPositions(targets);
            var max = heights.Max();
            var i = 0;
            foreach (var entity in entities)
            {
                var pos = targets[i];
                if (heights[i] == max)
                {
                    pos.y = 0;
                }
                else
                {
                    pos.y = max*0.5f - heights[i]*0.5f;
                }

                targets[i] = pos;
                i++;
            }
        }
        
        /// <summary>
        /// With widths 6 and 2, the narrower one gets x -2, so both left edges meet at -3.
        /// </summary>
        public void GenerateVerticalLeftAligned(List<Transform> entities, List<float> widths)
        {
            SetEntities(entities);
            SetVerticalUniformTargetPositions(targets);
            var max = widths.Max();
            var i = 0;
            foreach (var entity in entities)
            {
                var pos = targets[i];
                if (widths[i] == max)
                {
                    pos.x = 0;
                }
                else
                {
                    pos.x = -max*0.5f + widths[i]*0.5f;
                }

                targets[i] = pos;
                i++;
            }
        }
        
        /// <summary>
        /// With widths 6 and 2, the narrower one gets x 2, so both right edges meet at 3.
        /// </summary>
        public void GenerateVerticalRightAligned(List<Transform> entities, List<float> widths)
        {
            SetEntities(entities);
            SetVerticalUniformTargetPositions(targets);
            var max = widths.Max();
            var i = 0;
            foreach (var entity in entities)
            {
                var pos = targets[i];
                if (widths[i] == max)
                {
                    pos.x = 0;
                }
                else
                {
                    pos.x = max*0.5f - widths[i]*0.5f;
                }

                targets[i] = pos;
                i++;
            }
        }

        /// <summary>
        /// With a width of 20, a margin of 0.05 and four targets, startX is -9 and the gap is 18/5
        /// = 3.6, giving x -5.4, -1.8, 1.8 and 5.4. Index 0 is leftmost.
        /// </summary>
        private void SetHorizontalUniformTargetPositions(List<Vector3> targets)
        {
            var horizontalSize = Camera.main.orthographicSize * 2 * Camera.main.aspect;
            var incrementX = (horizontalSize - horizontalSize * widthMarginPercentage * 2) / (targets.Count + 1);
            var startX = horizontalSize * widthMarginPercentage - horizontalSize*0.5f;

            for (int i = 0; i < targets.Count; i++)
            {
                var pos = targets[i];
                pos.x = startX + incrementX * (i+1);
                targets[i] = pos;
            }
        }

        /// <summary>
        /// Uses the same spacing over the camera's full height; y grows with the index, so index 0
        /// is lowest.
        /// </summary>
        private void SetVerticalUniformTargetPositions(List<Vector3> targets)
        {
            var verticalSize = Camera.main.orthographicSize * 2;
            var incrementY = (verticalSize - verticalSize * heightMarginPercentage * 2) / (targets.Count + 1);
            var startY = verticalSize * heightMarginPercentage - verticalSize*0.5f;

            for (int i = 0; i < targets.Count; i++)
            {
                var pos = targets[i];
                pos.y = startY + incrementY * (i+1);
                targets[i] = pos;
            }
        }
        
        /// <summary>
        /// The span comes from the camera height and widthMarginPercentage. Each x is half that
        /// span times a random factor within plus or minus variancePercentage.
        /// </summary>
        private void SetScatteredWidthPositions(List<Vector3> targets, float variancePercentage = 0.2f)
        {
            var verticalSize = Camera.main.orthographicSize * 2;
            var height = (verticalSize - verticalSize * widthMarginPercentage * 2) * 0.5f;

            for (int i = 0; i < targets.Count; i++)
            {
                var pos = targets[i];
                pos.x = height * Random.Range(-variancePercentage, variancePercentage);;
                targets[i] = pos;
            }
        }
        
        /// <summary>
        /// With an orthographic size of 5 and a margin of 0.1, the half span is 4, so each y falls
        /// in [-0.8, 0.8].
        /// </summary>
        private void SetScatteredHeightPositions(List<Vector3> targets, float variancePercentage = 0.2f)
        {
            var verticalSize = Camera.main.orthographicSize * 2;
            var height = (verticalSize - verticalSize * heightMarginPercentage * 2) * 0.5f;

            for (int i = 0; i < targets.Count; i++)
            {
                var pos = targets[i];
                pos.y = height * Random.Range(-variancePercentage, variancePercentage);;
                targets[i] = pos;
            }
        }
    }
}
