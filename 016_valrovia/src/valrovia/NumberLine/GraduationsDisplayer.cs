/*
 * Shows graduation marks for a list of number line points by reusing a pool of views instead of
 * creating one per call. Awake copies the initial parameters into the current ones, creates a
 * shared material tinted with the initial color and prefills 100 views. Each DisplayGraduation
 * call hides every view, grows the pool if needed, and binds views to points by index while
 * recording them in a point-to-view map and a key list. Color and alpha change the shared
 * material, so one call restyles every view; height, thickness and text settings are pushed to
 * each pooled view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using VALROVIA.NumberLine.Strategy;

namespace VALROVIA.NumberLine
{
    public class GraduationsDisplayer : MonoBehaviour, IGraduationsDisplayer, IGraduationDisplayerParametersSetters
    {

        [Inject]
        INumberLine numberLine;

        [Inject]
        DiContainer container;

        [SerializeField]
        StrategyCreatorManager creatorManager;


        /// <summary>
        /// Graduation view prefab
        /// </summary>
        [SerializeField]
        protected GraduationView graduationViewPrefab;

        /// <summary>
        /// The View's container
        /// </summary>
        [SerializeField]
        protected Transform graduationsViewContainer;


        [SerializeField]
        private GraduationDisplayerParameters initialParameters;
        [SerializeField]
        private GraduationDisplayerParameters currentParameters;
        public IGraduationDisplayerParametersGetters InitialParameters => initialParameters;
        public IGraduationDisplayerParametersGetters CurrentParameters => currentParameters;

        /// <summary>
        /// Pool order matters: DisplayGraduation gives the i-th point the i-th view, so the pool
        /// only grows and its views are never reordered.
        /// </summary>
        List<IGraduationView> graduationsViewPool = new List<IGraduationView>();
        /// <summary>
        /// The map and the key list are rebuilt together on each display and emptied by
        /// HideGraduations and ClearPool.
        /// </summary>
        Dictionary<NumberLinePoint, IGraduationView> activatedGraduationsMap = new Dictionary<NumberLinePoint, IGraduationView>();
        protected List<NumberLinePoint> activatedGraduationsKeys = new List<NumberLinePoint>();
        public event Action<IGraduationsDisplayer, List<IGraduationView>> onGraduationsViewActivated;

        [SerializeField]
        Material materialPrefab;
        Material sharedMaterial;

        public Dictionary<NumberLinePoint, IGraduationView> Graduations => activatedGraduationsMap;

       

        private void Awake()
        {
            currentParameters.SetParameters(initialParameters);

            // The material must exist before the pool is filled, because RefreshPoolCount hands
            // this instance to every new view.
            sharedMaterial =Instantiate(materialPrefab);
            sharedMaterial.SetColor("_Color", initialParameters.GraduationsColor);
            RefreshPoolCount(100);

            if (creatorManager != null)
            {
                creatorManager.onShowGraduationValue += ShowGraduationValue;
            }
        }

        private void OnDestroy()
        {
            if (creatorManager != null)
            {
                creatorManager.onShowGraduationValue -= ShowGraduationValue;
            }
        }

        /// <summary>
        /// Remembered so that views shown by later DisplayGraduation calls get the same label
        /// visibility as the current ones.
        /// </summary>
        private bool showText=true;
        void ShowGraduationValue(bool show)
        {
            showText = show;
            foreach (var grad in activatedGraduationsMap.Values)
            {
                grad.ShowTextAnimate(showText);
            }
        }
        public void DisplayGraduation(List<NumberLinePoint> _graduations)
        {
            HideGraduations();
            RefreshPoolCount(_graduations.Count);
            List<IGraduationView> activatedView = new List<IGraduationView>();

            // An empty list leaves all views hidden and returns before the event is raised.
            if (_graduations.Count <= 0) return;
            for (int i = 0; i < _graduations.Count; i++)
            {
                NumberLinePoint point = _graduations[i];
                IGraduationView view = graduationsViewPool[i];

                view.ViewActivated = true;
                // Only points whose Value is a multiple of 5 get a label: Value 10 shows its
                // DecimalValue, while Value 7 shows an empty string.
                view.DisplayValue(point.Value % 5 == 0 ? point.DecimalValue.ToString() : "");
                view.ShowTextAnimate(showText);

                view.SetPosition(numberLine.GetPointPosition(point));

                // A point repeated in the list gets two active views; the map keeps the later one
                // while the key list holds the point twice.
                activatedGraduationsMap[point] = view;
                activatedGraduationsKeys.Add(point);
                activatedView.Add(view);

            }

            if (onGraduationsViewActivated != null)
            {
                onGraduationsViewActivated(this, activatedView);
            }
        }

        public void SetGraduationsHeight(float _height)
        {
            currentParameters.SetGraduationsHeight(_height);
            // Applied to every pooled view, hidden ones included, so views reused later already
            // have this height.
            for (int i = 0; i < graduationsViewPool.Count; i++)
            {
                graduationsViewPool[i].SetHeight(_height);
            }
        }

        public void SetGraduationsThickness(float _thickness)
        {
            currentParameters.SetGraduationsThickness(_thickness);
            for (int i = 0; i < graduationsViewPool.Count; i++)
            {
                graduationsViewPool[i].SetThickness(_thickness);
            }
        }

        public void SetGraduationsColor(Color _color)
        {
            currentParameters.SetGraduationsColor(_color);

            // This color carries its own alpha, which replaces whatever SetGraduationsAlpha put on
            // the material.
            sharedMaterial.SetColor("_Color", _color);
        }

        public void SetGraduationsAlpha(float _alpha)
        {
            currentParameters.SetGraduationsAlpha(_alpha);
            // Takes the stored color and swaps only its alpha: stored (1,0,0,1) with alpha 0.5
            // becomes (1,0,0,0.5) on the shared material.
            Color color = currentParameters.GraduationsColor;
            color.a = _alpha;

            sharedMaterial.SetColor("_Color", color);
        }

        public void SetGraduationsTextAlpha(float _alpha)
        {
            currentParameters.SetGraduationsTextAlpha(_alpha);

            for (int i = 0; i < graduationsViewPool.Count; i++)
            {
                graduationsViewPool[i].SetTextAlpha(_alpha);
            }

        }

        public void SetGraduationsTextSize(float _size)
        {
            currentParameters.SetGraduationsTextSize(_size);
            for (int i = 0; i < graduationsViewPool.Count; i++)
            {
                graduationsViewPool[i].SetTextSize(_size);
            }
        }

        private void RefreshPoolCount(int _count)
        {
            // Only grows; a smaller count leaves the extra views in place, and DisplayGraduation
            // has already hidden them through HideGraduations.
            if (graduationsViewPool.Count < _count)
            {
                int count = _count - graduationsViewPool.Count;
                for (int i = 0; i < count; i++)
                {
                    // Instantiated through the container so the view's injected fields are filled.
                    // Each new view is parented, reset to unit scale at the container origin,
                    // styled from initialParameters, given the shared material and hidden.
                    GraduationView current = container.InstantiatePrefab(graduationViewPrefab).GetComponent<GraduationView>();


                    current.transform.SetParent(graduationsViewContainer);

                    current.transform.localScale = Vector3.one;
                    current.transform.localPosition = Vector3.zero;

                    current.SetHeight(initialParameters.GraduationsHeight);
                    current.SetThickness(initialParameters.GraduationsThickness);
                    current.SetTextSize(initialParameters.GraduationsTextSize);
                    current.SetTextAlpha(initialParameters.GraduationsTextAlpha);
                    current.SetMaterial(sharedMaterial);
                    current.ViewActivated = false;

                    graduationsViewPool.Add(current);
                }
            }
        }

        public void HideGraduations()
        {
            for (int i = 0; i < graduationsViewPool.Count; i++)
            {
                graduationsViewPool[i].ViewActivated = false;
            }
            activatedGraduationsMap.Clear();
            activatedGraduationsKeys.Clear();
        }

        public void ClearPool()
        {
            // Empties the container's children and all three collections; the next
            // DisplayGraduation refills the pool only to the count it needs, not to the 100
            // created in Awake.
            graduationsViewContainer.gameObject.ClearAllChild();
            graduationsViewPool.Clear();
            activatedGraduationsMap.Clear();
            activatedGraduationsKeys.Clear();
        }

        public override string ToString()
        {
            string info = "";
            foreach (var graduationPoint in activatedGraduationsMap.Keys)
            {
                info += graduationPoint.ToString() + "\n";

            }
            return info;
        }
    }
}
