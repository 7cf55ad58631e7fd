/*
 * A currency item that carries its value, type and unit and shows one of several child renderers,
 * chosen by its orientation. Start maps each orientation to a child named after it. After that,
 * Update polls the public orientation field, so assigning it switches the visible child and refits
 * the box collider on the next frame.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Core.Layouts;
using UnityEngine;
using UnityEngine.Serialization;
using Collider = UnityEngine.Collider;
using Renderer = UnityEngine.Renderer;

namespace TalreLin.School.Activities.Customer_Quiz.Currency
{
    public class CurrencyItem : MonoBehaviour, api.ICurrencyItem
    {
        Dictionary<CurrencyItemOrientation, Renderer> orientationRendererMap = new Dictionary<CurrencyItemOrientation, Renderer>();

        public CurrencyItemOrientation orientation;
        CurrencyItemOrientation orientationOld;

        [SerializeField]
        BoxCollider boxCollider;

        [SerializeField]
        Touchable touchable;

        public Touchable Touchable
        {
            get { return touchable; }
        }

        [SerializeField]
        float value;

        [SerializeField]
        api.CurrencyType type;

        [SerializeField]
        string unit;

        public void Start()
        {
            InitializeOrientationRendererMap();
            UpdateOrientation();
        }

        private void InitializeOrientationRendererMap()
        {
            // An orientation with no matching child is left out of the map and can never be shown.
            foreach (CurrencyItemOrientation orientation in Enum.GetValues(typeof(CurrencyItemOrientation)))
            {
                Transform orientationTransform = transform.Find(orientation.ToString());
                
                if (orientationTransform)
                {
                    orientationRendererMap[orientation] = orientationTransform.GetComponent<Renderer>();
                }
            }
        }

        public float Value
        {
            get
            {
                return value;
            }
        }

        public api.CurrencyType CurrencyType
        {
            get
            {
                return type;
            }
        }

        public string Unit
        {
            get
            {
                return unit;
            }
        }

        /// <summary>
        /// Only stores data. The drawer uses Value to find the item's box.
        /// </summary>
        public void Initialize(float value, api.CurrencyType type, string unit)
        {
            this.value = value;
            this.type = type;
            this.unit = unit;
        }

        public void Update()
        {
            if (orientation != orientationOld)
            {
                UpdateOrientation();
            }
        }

        /// <summary>
        /// Walks only the mapped orientations, activating the chosen one and deactivating the rest.
        /// </summary>
        public void UpdateOrientation()
        {
            foreach (var pair in orientationRendererMap)
            {
                if (orientation == pair.Key)
                {
                    pair.Value.gameObject.SetActive(true);
                    // Keeps the collider matched to whichever child is visible.
                    boxCollider.FitWithRenderer(pair.Value.gameObject, 1);
                    continue;
                }

                pair.Value.gameObject.SetActive(false);
            }

            orientationOld = orientation;
        }
    }
}
