/*
 * Represents one place-value column. It stores the column's power, width and zoom factor, sizes
 * its floor plane and front quad, and passes every cube operation to the PlaceValueSpawnerGrid
 * given in Setup. Each change to the cube set reapplies the current gradient or solid colouring so
 * that new cubes match the rest. Select raises onSelected, which the rail turns into a move to
 * this column.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Utilities;
using System;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.PlaceValue
{
    public class PlaceValueSpawner : MonoBehaviour
    {
        [SerializeField]
        private PlaceValueSpawnerGrid spawnerGrid;
        [SerializeField]
        private GameObject rootCubes;
        public GameObject UIAnchor;
        [SerializeField]
        private int pow;
        [SerializeField]
        private float size;
        [SerializeField] 
        private float scaleCam = 1f;
        [SerializeField]
        private Renderer plane;
        [SerializeField]
        private Renderer quad;
        [SerializeField]
        private Material material;
        [SerializeField]
        private Material materialUp;
        /// <summary>
        /// Whether cubes are coloured as a gradient; kept so that Add and Remove can reapply the
        /// same mode.
        /// </summary>
        [SerializeField]
        private bool gradientColor;
        public float spawnSize = 1f;
        public float scale = 1f;
        private float spawnDepth = 1f;

        /// <summary>
        /// Sized by the rail after Setup; the grid receives this same collider reference, so it
        /// sees those sizes.
        /// </summary>
        public BoxCollider boxZone;

        public event Action<PlaceValueSpawner> onSelected;

        /// <summary>
        /// Sets the "_BaseColor" shader property on both the floor plane and the front quad.
        /// </summary>
        public void SetColor(Color _col)
        {
            plane.material.SetColor("_BaseColor", _col);
            quad.material.SetColor("_BaseColor", _col);
        }
        public float Size => size;
        public int Pow => pow;
        /// <summary>
        /// Logical count from the grid, which can exceed the number of cubes actually spawned.
        /// </summary>
        public int CubesCount => spawnerGrid.Count();
        public float Scale => scale;
        public float ScaleCam => scaleCam;

        /// <summary>
        /// PlaceValueRail passes its sizeBox0 as _scale.
        /// </summary>
        public void Setup(int _pow, float _spawnSize, float _size, float _scale, float _scaleCam, float _spawnDepth, PlaceValueSpawnerGrid _grid, int _nbrDecimal = 0)
        {
            size = _size;
            pow = _pow;
            spawnSize = _spawnSize;
            scale = _scale;
            scaleCam = _scaleCam;

            rootCubes.transform.localPosition = Vector3.zero;
            rootCubes.transform.localScale = Vector3.one;

            // The grid is reparented under rootCubes and scaled by _scale, so a column in group j
            // draws its cubes 10^j times larger.
            spawnerGrid = _grid;
            spawnerGrid.zoneBox = boxZone;
            spawnerGrid.transform.SetParent(rootCubes.transform);
            spawnerGrid.transform.localScale = Vector3.one;
            spawnerGrid.transform.localPosition = Vector3.zero;
            spawnerGrid.SetScale(scale);
            name = "Spawner_" + _pow;

            //Visibility of spawner
            float boxSize = Mathf.Pow(Mathf.Pow(10f, pow + _nbrDecimal), 1f/3f);
            plane.transform.localScale = new Vector3(_size * 0.1f, 1f, boxSize);
            // Offset by boxSize*5 along z, half of ten times boxSize, so the plane starts at the
            // spawner and runs back from it.
            plane.transform.localPosition = new Vector3(0f, 0f, boxSize * 0.5f * 10f);

            quad.transform.localScale = new Vector3(_size, boxSize * 4, 1f);
            quad.transform.localPosition = new Vector3(0f, -boxSize * 2f, 0f);

            // Material copies give each column its own colour, and SetColor writes to these
            // copies.
            quad.material = Instantiate(material);
            plane.material = Instantiate(materialUp);
        }

        public void Add()
        {
            spawnerGrid.Add();
            // Reapplies the colouring so the new cube gets its gradient shade or the solid colour.
            SetGradientMode(gradientColor);
        }

        public void SetGradientMode(bool _gradient)
        {
            gradientColor = _gradient;
            if (gradientColor)
            {
                spawnerGrid.GradientColors();
            }
            else
            {
                spawnerGrid.SolidColor();
            }
        }
        public void Remove()
        {
            spawnerGrid.Remove();
            SetGradientMode(gradientColor);
        }
        public void Add(int _count)
        {
            spawnerGrid.Add(_count);
            SetGradientMode(gradientColor);
        }
        public void Remove(int _count, bool _fromBegin)
        {
            spawnerGrid.Remove(_count, _fromBegin);
            SetGradientMode(gradientColor);
        }
        public void Pause(bool _pause)
        {
            spawnerGrid.Pause(_pause);
        }
        public void Clear()
        {
            spawnerGrid.Clear();
        }
        public void SetCubesColor(Color _col)
        {
            spawnerGrid.SetCubesColor(_col);
        }
        public void SetCubestextures(Texture2D _tex)
        {
            spawnerGrid.SetCubesTexture(_tex);
        }
        public void SetRepresentation(int _rep)
        {
            spawnerGrid.SetRepresentation(_rep);
        }
        /// <summary>
        /// Moves to the next representation index; the value goes to each cube's
        /// SwitchRepresentation unchanged.
        /// </summary>
        public void NextRepresentation()
        {
            spawnerGrid.SetRepresentation(spawnerGrid.CurrentRepresentationIndex + 1);
        }
        public void Select()    
        {
            if (onSelected != null)
                onSelected(this);
        }

    }
}
