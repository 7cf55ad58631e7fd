/*
 * Builds a wave of sliceable rods from a RodWaveData. SetRodWaveData loads one prefab per rod and
 * must run before Launch. Launch spawns the prefabs through the base Wave, arranges them with the
 * LayoutSystem according to the wave's layout, and configures each rod from its data. The wave
 * counts as over once every rod reports its cut finished.
 */
using System.Collections.Generic;
using TalreLin.School.Activities.SliceNumbers_Quiz.Layout;
using TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem;
using UnityEngine;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.WaveSystem
{
	public class RodWave : Wave
    {
        [SerializeField] private RodWaveData rodWaveData;
        [SerializeField] private LayoutSystem layoutSystem;
        private List<RodSliceable> rodSliceables = new List<RodSliceable>();

        /// <summary>
        /// The base call fills entities in the same order as entityPrefabs, which SetRodWaveData
        /// built from rods, so entity i matches rods[i] in the loop below.
        /// </summary>
        public override void Launch(Transform entityContainer = null)
        {
            base.Launch(entityContainer);
            rodSliceables.Clear();
            // Heights are filled only for the aligned layouts, one per entity in entity order, so
            // the layout can line up rods of different lengths along one edge.
            List<float> heights = new List<float>();
            switch (rodWaveData.layout)
            {
                case (RodWaveData.Layout.HorizontalCentered):
                    layoutSystem.GenerateHorizontalCentered(entities);
                    break;
                case (RodWaveData.Layout.VerticalCentered):
                    layoutSystem.GenerateVerticalCentered(entities);
                    // Vertical layouts turn each rod by -90 degrees on Z, so horizontal rod
                    // prefabs stand upright.
                    entities.ForEach(e => e.gameObject.SetZRot(-90, true));
                    break;
                case (RodWaveData.Layout.HorizontalBottomAligned):
                    entities.ForEach(e => heights.Add(e.GetComponent<SliceSystem.Sliceable>().GetHeight()));
                    layoutSystem.GenerateHorizontalBottomAligned(entities, heights);
                    break;
                case (RodWaveData.Layout.HorizontalTopAligned):
                    entities.ForEach(e => heights.Add(e.GetComponent<SliceSystem.Sliceable>().GetHeight()));
                    layoutSystem.GenerateHorizontalTopAligned(entities, heights);
                    break;
                case (RodWaveData.Layout.VerticalLeftAligned):
                    // Heights are read before the rotation below.
                    entities.ForEach(e => heights.Add(e.GetComponent<SliceSystem.Sliceable>().GetHeight()));
                    entities.ForEach(e => e.gameObject.SetZRot(-90, true));
                    layoutSystem.GenerateVerticalLeftAligned(entities, heights);
                    break;
                case (RodWaveData.Layout.VerticalRightAligned):
                    entities.ForEach(e => heights.Add(e.GetComponent<SliceSystem.Sliceable>().GetHeight()));
                    entities.ForEach(e => e.gameObject.SetZRot(-90, true));
                    layoutSystem.GenerateVerticalRightAligned(entities, heights);
                    break;
                case (RodWaveData.Layout.VerticalScattered):
                    entities.ForEach(e => e.gameObject.SetZRot(-90, true));
                    layoutSystem.GenerateVerticalScattered(entities);
                    break;
                case (RodWaveData.Layout.HorizontalScattered):
                    layoutSystem.GenerateHorizontalScattered(entities);
                    break;
            }
            // The index walks rods in step with entities, so rods needs at least as many entries
            // as there are entities.
            int i = 0;
            foreach (Transform entity in entities)
            {
                RodSliceable rodSliceable = entity.GetComponent<RodSliceable>();
                RodData data = rodWaveData.rods[i];
                rodSliceable.Config(data.value, data.min, data.max, data.gradation, data.valueExpression, data.unitSystem, data.targetUnit, data.gradationUnit);
                rodSliceables.Add(rodSliceable);
                ++i;
            }
        }

        public override bool IsOver()
        {
            // Counts rods whose CutFinished is set and compares that count with the number of
            // spawned entities. For example, 3 rods with 2 cut gives 2 against 3, so the wave goes
            // on.
            return rodSliceables.FindAll(rs => rs.CutFinished).Count == entities.Count;
        }

        public override void End()
        {
            // Only the list is cleared here and the rod objects stay in the scene. QuizWaveSystem
            // destroys them when the next wave is set.
            entities.Clear();
        }

        /// <summary>
        /// Rebuilds entityPrefabs so it holds one prefab per rod, loaded from Resources using the
        /// string form of each rod's prefab field as the path.
        /// </summary>
        public void SetRodWaveData(RodWaveData rodWaveData)
        {
            this.rodWaveData = rodWaveData;
            entityPrefabs.Clear();
            foreach(var data in rodWaveData.rods)
            {
                entityPrefabs.Add((Resources.Load(data.prefab.ToString()) as GameObject).transform);
            }
        }

        public void SetLayoutSystem(LayoutSystem layoutSystem)
        {
            this.layoutSystem = layoutSystem;
        }
    }
}
