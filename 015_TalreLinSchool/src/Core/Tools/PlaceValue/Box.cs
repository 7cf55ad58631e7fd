/*
 * Keeps a counted stack of cubes: Add spawns a prefab copy at the spawn root's local origin and
 * Remove destroys the oldest, each refreshing the count label; PauseCube freezes or releases their
 * physics and ShowUI toggles a canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.PlaceValue
{
    public class Box : MonoBehaviour
    {
        [SerializeField] private GameObject rootSpawn;
        [SerializeField] private GameObject cubePrefab;
        [SerializeField] private List<GameObject> cubes;

        [SerializeField] private Text countObject;

        [SerializeField] private GameObject canvas;

        [SerializeField] private GameObject wallLeft;
        [SerializeField] private GameObject wallRight;
        [SerializeField] private GameObject wallBack;

        public void Add()
        {
            GameObject newCube = Instantiate(cubePrefab);
            newCube.transform.SetParent(rootSpawn.transform);
            newCube.transform.localPosition = Vector3.zero;
            newCube.transform.localScale = Vector3.one;
            cubes.Add(newCube);
            countObject.text = cubes.Count.ToString();
        }
        public void Remove()
        {
            if(cubes.Count > 0)
            {
                // Index 0 is the cube added earliest, so removal is first in, first out; on an
                // empty list nothing changes, label included.
                Destroy(cubes[0]);
                cubes.RemoveAt(0);
                countObject.text = cubes.Count.ToString();
            }
        }

        public void PauseCube(bool _value)
        {
            foreach (var cube in cubes)
            {
                // True makes the cube ignore forces and gravity; every listed cube needs a
                // Rigidbody here.
                cube.GetComponent<Rigidbody>().isKinematic = _value;
            }
        }

        public void ShowUI(bool _show)
        {
            canvas.SetActive(_show);
        }
    }
}
