/*
 * Turns off the NumsSlicer and NoomFenceSlicer on the same GameObject while the rubber is active
 * and turns them back on when it deactivates, so erasing and slicing never run at the same time.
 * The rubber is injected optionally; with none bound, nothing is subscribed and the slicers keep
 * their own enabled state.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Nums.NoomFence;
using Zenject;
using TalreLin.School.Core.Tools;
using UnityEngine;

namespace TalreLin.School.Core.Tools
{
    public class RubberNoomSlicerController : MonoBehaviour
    {
        [InjectOptional]
        Rubber rubber;

        NumsSlicer noomSlicer;
        NoomFenceSlicer noomFenceSlicer;
        void Start()
        {
            // Either component may be absent; the handler checks each one before toggling it.
            noomSlicer = gameObject.GetComponent<NumsSlicer>();
            noomFenceSlicer = gameObject.GetComponent<NoomFenceSlicer>();
            if (rubber)
            {
                rubber.onActivationChange += OnRubberActivationChange;
            }
        }
        void OnRubberActivationChange(bool isActive)
        {
            if (noomSlicer)
            {
                noomSlicer.enabled = !isActive;
            }
            if (noomFenceSlicer)
            {
                noomFenceSlicer.enabled = !isActive;
            }
        }
        void OnDestroy()
        {
            if (rubber)
            {
                // Unsubscribing here stops the rubber from calling back into a destroyed
                // component.
                rubber.onActivationChange -= OnRubberActivationChange;
            }
        }
    }
}
