/*
 * Holds the cubes of one column and keeps a logical count that may run past the number of cubes
 * actually spawned. The first cubes go to the fixed slots in spawnsPos and stay static. Later
 * cubes, up to maxCubes, are dropped near spawnPos as physics bodies with a random push, and adds
 * beyond maxCubes only nudge resting cubes. Removals destroy real cubes only once the logical
 * count fits within them, so cubes.Count and cubeCount converge.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValue
{
    public class PlaceValueSpawnerGrid : MonoBehaviour
    {
        [SerializeField]
        private List<Vector3> spawnsPos = new List<Vector3>();
        [SerializeField]
        private PlaceValueCubes cubePrefab;
        [SerializeField]
        private GameObject root;

        [SerializeField]
        private Vector3 spawnPos;
        [SerializeField] 
        private List<PlaceValueCubes> cubes = new List<PlaceValueCubes>();
        [SerializeField] 
        private Color currentColor = Color.white;

        [SerializeField] 
        private GameObject explosionParticles;

        [SerializeField]
        private Texture2D currentTex;
        [SerializeField]
        private int currentRepresentationIdx;
    
        /// <summary>
        /// Logical number of cubes; it grows on every add even when no cube is spawned.
        /// </summary>
        [SerializeField]
        private int cubeCount = 0;
        /// <summary>
        /// Cap on the number of spawned cube objects.
        /// </summary>
        public int maxCubes = 45;

        public BoxCollider zoneBox;
        public int CurrentRepresentationIndex => currentRepresentationIdx;

        public void Add()
        {
            Add(1);
        }
        public void Add(int _count)
        {
            for (int i = 0; i < _count; i++)
            {
                Add_LL();
            }
        }


        private void Add_LL()
        {
            if (cubes.Count < maxCubes)
            {
                PlaceValueCubes cube = Instantiate(cubePrefab);
                cube.transform.SetParent(root.transform);
                cube.transform.localScale = Vector3.one;
                // Cubes past the last fixed slot become physics cubes, placed with a random offset
                // and force around spawnPos.
                if (cubes.Count > spawnsPos.Count - 1)
                {
                    cube.SetStaticMode(false);
                    cube.transform.localPosition = spawnPos + new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-2f, 3f), UnityEngine.Random.Range(-2f, 5f));
                    cube.CubeRigiBody.AddForce(new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(-200f, 200f)));
                }
                else
                {
                    cube.SetStaticMode(true);
                    cube.transform.localPosition = spawnsPos[cubes.Count];
                }
                cube.anchorPoint = spawnPos;
                cube.boxZone = zoneBox;
                cube.SetColor(currentColor);
                cube.SetTexture(currentTex);
                cube.SwitchRepresentation(currentRepresentationIdx);
                cubes.Add(cube);
            }
            else
            {
                PushCubes();
            }
            // Counts the cube even when the cap stopped the spawn, so Count keeps tracking the
            // value.
            cubeCount++;
        }

        /// <summary>
        /// Starting at a random offset of 0 to 9 past the fixed slots, every tenth physics cube
        /// that is almost at rest (squared speed under 0.5) gets a random acceleration of up to 500
        /// on each axis.
        /// </summary>
        private void PushCubes()
        {
            int offsetStart = Random.Range(0, 10);
            for (int i = spawnsPos.Count + offsetStart; i < cubes.Count; i += 10)
            {
                if(cubes[i].CubeRigiBody.velocity.sqrMagnitude < 0.5f)
                    cubes[i].CubeRigiBody.AddForce(new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * 500f,ForceMode.Acceleration);
            }
        }


        public void Remove()
        {
            Remove(1);
        }
        /// <summary>
        /// Does nothing when fewer than _count cubes are counted. Each step lowers cubeCount by one
        /// but destroys a cube only when the logical count is not above the spawned count. With 50
        /// counted and 45 spawned, five single removals only lower the count, and from 45 onwards
        /// each removal destroys the last cube. If nothing was destroyed, the pile is nudged
        /// instead.
        /// </summary>
        public void Remove(int _count, bool _fromBegin = false)
        {
            int removeCount = 0;
            if (cubeCount >= _count)
            {
                for (int i = 0; i < _count; i++)
                {
                    int index = 0;
                    if (!_fromBegin)
                        index = cubes.Count - 1;

                    if (_fromBegin || cubeCount <= maxCubes)
                    {
                        if (cubes.Count <= maxCubes && cubeCount <= cubes.Count)
                        {
                            Remove_LL(index);
                            removeCount++;
                        }
                    }
        
                    cubeCount--;

                }
                
                if (removeCount == 0)
                {
                    PushCubes();
                }
                
                // Removing from the front leaves the fixed slots out of place, so the remaining
                // cubes are snapped back into them.
                if (_fromBegin)
                {
                    Refresh();
                }
            }
        }
        /// <summary>
        /// Spawns the explosion effect at the cube's position before destroying it.
        /// </summary>
        private void Remove_LL(int _idx)
        {

                PlaceValueCubes c = cubes[_idx];
                cubes.Remove(c);
                Instantiate(explosionParticles, c.transform.position, Quaternion.identity);
                Destroy(c.gameObject);
        }



        /// <summary>
        /// Puts the first spawnsPos.Count cubes into static mode at their slots with no rotation,
        /// including any physics cube that has moved down into a slot index.
        /// </summary>
        private void Refresh()
        {
            for (int i = 0; i < spawnsPos.Count && i < cubes.Count; i++)
            {
                cubes[i].SetStaticMode(true);
                cubes[i].transform.rotation = Quaternion.identity;
                cubes[i].transform.localPosition = spawnsPos[i];
            }
        }

        public int Count()
        {
            return cubeCount;
        }
        public void SetScale(float _scale)
        {
            root.transform.localScale = Vector3.one * _scale;
        }
        /// <summary>
        /// Pausing makes every cube kinematic; resuming frees only the cubes past the fixed slots,
        /// so slot cubes stay still.
        /// </summary>
        public void Pause(bool _pause)
        {
            if (_pause)
            {
                cubes.ForEach(x => x.CubeRigiBody.isKinematic = true);
            }
            else
            {
                for (int i = spawnsPos.Count; i < cubes.Count; i++)
                {
                    cubes[i].CubeRigiBody.isKinematic = false;
                }
            }
        }

        /// <summary>
        /// Clears root's children and resets both the list and the logical count to empty.
        /// </summary>
        public void Clear()
        {
            root.ClearAllChild();
            cubes.Clear();
            cubeCount = 0;
        }
        public void SetCubesColor(Color _col)
        {
            currentColor = _col;
            cubes.ForEach(x => x.SetColor(_col));
        }
        /// <summary>
        /// Dims the base by 0.75 and ramps the first ten cubes by ((i*0.5)+1)*0.5, so cube 0 gets
        /// 0.375 of the base and cube 9 about 2.06 of it. Every later cube gets that top value.
        /// currentColor keeps the undimmed base so that SolidColor can return to it.
        /// </summary>
        public void SetColorGradient(Color _col)
        {
            currentColor = _col;
            Color col = _col* 0.75f;

            for(int i = 0; i < cubes.Count; i++)
            {
                if(i < 10)
                {
                    cubes[i].SetColor(col * ((((float)i * 0.5f) + 1f)*0.5f));
                }
                else
                {
                    cubes[i].SetColor(col * 2.75f);
                }
            }
        }
        public void GradientColors()
        {
            SetColorGradient(currentColor);
        }
        public void SolidColor()
        {
            SetCubesColor(currentColor);
        }

        /// <summary>
        /// The texture is remembered so that cubes added later receive it too.
        /// </summary>
        public void SetCubesTexture(Texture2D _tex)
        {
            currentTex = _tex;
            cubes.ForEach(x => x.SetTexture(_tex));

        }

        /// <summary>
        /// The index is remembered so that cubes added later switch to the same representation.
        /// </summary>
        public void SetRepresentation(int _rep)
        {
            currentRepresentationIdx = _rep;
            cubes.ForEach(x => x.SwitchRepresentation(currentRepresentationIdx));
        }
    }
}
