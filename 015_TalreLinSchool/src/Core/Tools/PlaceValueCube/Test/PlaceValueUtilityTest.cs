/*
 * Lays out pooled place-value cubes in a grid when play starts, and rebuilds them whenever
 * inspector values change during play, using the layout utility to turn grid indices into
 * positions. With testGizmo on, it also draws scene gizmos for countTest cubes of the size chosen
 * by placeTest. Each gizmo is colored by how many digits its largest coordinate has, so the layout
 * can be checked without spawning objects.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Test
{
    public class PlaceValueUtilityTest : MonoBehaviour
    {
        /// <summary>
        /// Pool that supplies and takes back cubes; OnValidate rebuilds only during play and once
        /// the pool's initialized flag is set.
        /// </summary>
        [SerializeField] private PlaceValueEntityPoolManager pool;

        public Entity.PlaceValueCube prefab;

        public int count = 1000;

        public Vector3 spacing = new Vector3(0.25f, 0.25f, 0.25f);

        public Vector3 origin = new Vector3(-5, -5, -5);

        public Vector3Int countIndex = new Vector3Int(10, 1, 1);

        public Vector3 scale = new Vector3(1, 1, 1);

        /// <summary>
        /// Every cube spawned by Create, kept so OnValidate can return them all to the pool before
        /// rebuilding.
        /// </summary>
        private List<Entity.PlaceValueCube> cubes;

        public bool testGizmo = false;

        public int countTest = 1;

        public int placeTest = 0;

        private void Start()
        {
            Create();
        }

        private void Create()
        {
            Vector3 position = origin;
            var size = prefab.Size;
            prefab.gameObject.SetActive(true);

            // Walks z, then y, then x, so names and list order run along x first; countIndex (10,
            // 1, 1) yields one row of ten cubes.
            for (int k = 0; k < countIndex.z; k++)
            {
                for (int i = 0; i < countIndex.y; i++)
                {
                    for (int j = 0; j < countIndex.x; j++)
                    {
                        var cube = pool.Instantiate(prefab.Place);
                        // Unit scale is passed, so only spacing widens the gaps; with spacing
                        // 0.25, grid x 10 lands at 15 rather than 10 because each block of ten
                        // adds an extra gap.
                        position = PlaceValueLayoutUtility.GetPosition(new Vector3(j, i, k), Vector3.one, spacing);
                        cube.transform.position = origin + position;
                        cube.name = "(" + j + ", " + i + ", " + k + ")";

                        // The field has no initializer, so the first pass builds the list.
                        cubes = cubes ?? new List<Entity.PlaceValueCube>();
                        
                        cubes.Add(cube);
                    }
                }
            }
        }

        private void OnValidate()
        {
            if (Application.isPlaying && pool.initialized)
            {
                cubes = cubes ?? new List<Entity.PlaceValueCube>();
                // Returns every current cube to the pool and clears the list before Create builds
                // a fresh grid from the changed values.
                cubes.ForEach(c =>
                {
                    pool.Destroy(c);
                });
                cubes.Clear();
                Create();
            }
            else
            {
                var position = PlaceValueLayoutUtility.GetPosition(
                                new Vector3(countIndex.x, countIndex.y, countIndex.z), Vector3.one, spacing);
            }
        }

        private void OnDrawGizmos()
        {
            if (testGizmo) DrawPlaceValueCubeGizmosFromCount();
        }

        private void DrawPlaceValueCubeGizmosFromCount()
        {
            // countTest must stay within 1–10000 because GetCoordinates throws outside that range;
            // 0 or less draws nothing, since the loop never runs.
            var c = countTest;
            Gizmos.color = Color.white;
            // This local hides the scale field; a placeTest outside 0–3 leaves it zero, so cubes
            // are drawn with no size.
            Vector3 scale = Vector3.zero;
            switch (placeTest)
            {
                case 0: scale = new Vector3(1, 1, 1); break;
                case 1: scale = new Vector3(1, 10, 1); break;
                case 2: scale = new Vector3(10, 10, 1); break;
                case 3: scale = new Vector3(10, 10, 10); break;
            }

            for (var i = c; i > 0; i--)
            {
                // Counts run downward, and each 1-based count becomes grid coordinates for the
                // chosen place.
                var coordinates = PlaceValueLayoutUtility.GetCoordinates(i, placeTest);
                var max= PlaceValueUtility.GetMaxPlace(ref coordinates);
                // Red for a largest coordinate below 10, blue for 10–99, yellow for 100–999;
                // anything larger keeps the previous color.
                switch (max)
                {
                    case 0: Gizmos.color = Color.red; break;
                    case 1: Gizmos.color = Color.blue; break;
                    case 2: Gizmos.color = Color.yellow; break;
                }
                var position = PlaceValueLayoutUtility.GetPosition(coordinates,
                                         scale, spacing);
                Gizmos.DrawCube(position, scale);
            }
        }

        /// <summary>
        /// Draws the whole countIndex grid and colors each cube by the digit count of its largest
        /// index: index 25 gives Log10 of about 1.39, floored to 1, so blue. Positions use the
        /// scale field.
        /// </summary>
        private void DrawPlaceValueCubeGizmos()
        {
            Gizmos.color = Color.white;

            for (var k = countIndex.z - 1; k >= 0; k--)
            {
                for (var j = countIndex.y - 1; j >= 0; j--)
                {
                    for (var i = 0; i < countIndex.x; i++)
                    {
                        var m = Mathf.Max(i, Mathf.Max(j, k));
                        var max = m == 0 ? 0 : Mathf.FloorToInt(Mathf.Log10(m));
                        switch (max)
                        {
                            case 0: Gizmos.color = Color.red; break;
                            case 1: Gizmos.color = Color.blue; break;
                            case 2: Gizmos.color = Color.yellow; break;
                        }

                        Gizmos.DrawCube(PlaceValueLayoutUtility.GetPosition(new Vector3(i, j, k),
                                                                            this.scale, spacing), scale);
                    }
                }
            }
        }
    }
}
