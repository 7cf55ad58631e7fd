/*
 * The calculators are built lazily from the line camera, falling back to Camera.main. A registered
 * controller's parameter change goes through ParametersChanged, which updates the positions
 * calculator before the requesters are told, so requesters read positions that are already
 * current.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// The number line of a scene: it follows the parameters of the registered controller, places points along its
    /// own y and z, and tells every registered requester when the parameters change.
    /// </summary>
    public class NumberLineBehaviour : MonoBehaviour, INumberLine, INumberLineUpdatedRequesterController
    {
        [SerializeField]
        private Camera lineCamera;

        private readonly List<INumberLineParameterController> parameterControllers = new List<INumberLineParameterController>();
        private readonly List<INumberLineUpdatedRequester> requesters = new List<INumberLineUpdatedRequester>();
        /// <summary>
        /// Default parameters let positions be computed before any controller registers.
        /// </summary>
        private INumberLineParametersGetters lineParameters = new NumberlineParameters();
        private IGraduationsCalculator graduationsCalculator;
        private NumberLinePositionsCalculator positionsCalculator;

        public INumberLineParametersGetters LineParametersGetters => lineParameters;
        /// <summary>
        /// Built on first read with the camera of that moment and not rebuilt afterwards.
        /// </summary>
        public IGraduationsCalculator GraduationsCalculator => graduationsCalculator ?? (graduationsCalculator = new GraduationsWorldAreaCalculator(Camera));
        public INumberLinePositionsCalculator NumberLinePositionsCalculator
        {
            get
            {
                if (positionsCalculator == null)
                {
                    positionsCalculator = new NumberLinePositionsCalculator(Camera);
                    // The first creation takes the current parameters; later changes arrive
                    // through ParametersChanged.
                    positionsCalculator.SetParameters(lineParameters);
                }
                return positionsCalculator;
            }
        }

        private Camera Camera => lineCamera != null ? lineCamera : (lineCamera = Camera.main);

        /// <summary>The last registered controller drives the line.</summary>
        public void RegisterParameterController(INumberLineParameterController _parameterController)
        {
            // A duplicate registration is ignored, so the handler is never subscribed twice.
            if (parameterControllers.Contains(_parameterController)) return;
            parameterControllers.Add(_parameterController);
            _parameterController.OnParametersChanged += ParametersChanged;
            // The immediate call makes the newest controller's parameters current; a later change
            // event from any registered controller replaces them again.
            ParametersChanged(_parameterController);
        }

        public void UnRegisterParameterController(INumberLineParameterController _parameterController)
        {
            // Unregistering does not restore an earlier controller's parameters; the line keeps
            // the last values it received.
            if (parameterControllers.Remove(_parameterController))
                _parameterController.OnParametersChanged -= ParametersChanged;
        }

        private void ParametersChanged(INumberLineParametersGetters _parameters)
        {
            lineParameters = _parameters;
            // The calculator is updated before TriggerUpdate, so NumberLineUpdated handlers see
            // the new parameters.
            NumberLinePositionsCalculator.SetParameters(_parameters);
            TriggerUpdate();
        }

        public Vector3 GetPointPosition(NumberLinePoint _point)
        {
            // x comes from the positions calculator, while y and z come from this transform's
            // world position.
            return new Vector3((float)GetPointAbscissa(_point), transform.position.y, transform.position.z);
        }

        public double GetPointAbscissa(NumberLinePoint _point)
        {
            return NumberLinePositionsCalculator.GetLocalAbscissaPositionFromValue(_point.FullValue);
        }

        public bool IsInScreenArea(NumberLinePoint _point)
        {
            return IsInScreenArea((float)GetPointAbscissa(_point));
        }

        /// <summary>Inside the horizontal view of the (orthographic) line camera, edges excluded.</summary>
        public bool IsInScreenArea(float xPos)
        {
            // Half width is orthographicSize times aspect: with size 5, aspect 1.6 and the camera
            // at x = 2, the visible range is -6 to 10, both ends excluded.
            float halfWidth = Camera.orthographicSize * Camera.aspect, x = Camera.transform.position.x;
            return xPos > x - halfWidth && xPos < x + halfWidth;
        }

        public void RegisterNumberLineUpdatedRequester(INumberLineUpdatedRequester _numberLineUpdatedRequester)
        {
            if (!requesters.Contains(_numberLineUpdatedRequester)) requesters.Add(_numberLineUpdatedRequester);
        }

        public void UnRegisterNumberLineUpdatedRequester(INumberLineUpdatedRequester _numberLineUpdatedRequester)
        {
            requesters.Remove(_numberLineUpdatedRequester);
        }

        public void TriggerUpdate()
        {
            // Iterating over a copy lets a requester register or unregister during the loop
            // without breaking the enumeration.
            foreach (var requester in requesters.ToArray()) requester.NumberLineUpdated(this);
        }
    }
}
