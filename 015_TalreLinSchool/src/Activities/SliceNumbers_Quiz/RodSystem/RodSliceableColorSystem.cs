/*
 * Gives each rod a random colour from the colors list as it is added to the rod model; integer
 * Random.Range excludes its upper bound, so any index can be picked, and the list must not be
 * empty.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using System.Collections.Generic;
using UnityEngine;
namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    public class RodSliceableColorSystem : EntitySystem
    {
        [Enject(andUpdate: true)]
        private EntityModel<RodSliceable> rods;
        [SerializeField] private List<Color> colors;


        public override void Start()
        {
            base.Start();
            rods.OnEntityAdded += OnRodAdded;
        }

        private void OnRodAdded(RodSliceable entity)
        {
            entity.SetColor(colors[Random.Range(0, colors.Count)]);
        }
    }
}
