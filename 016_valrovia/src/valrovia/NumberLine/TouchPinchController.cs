using System;
using UnityEngine;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Follows two-finger touches: a pinch starts when a second finger lands and ends when one lifts. Force is the
    /// change of the finger distance since the start (in pixels, positive when the fingers spread), Delta the change
    /// since the last frame.
    /// </summary>
    public class TouchPinchController : MonoBehaviour, IPinchController
    {
        public bool PinchStarted { get; private set; }
        public PinchData StartPinchData { get; private set; }
        public PinchData CurrentPinchData { get; private set; }
        public float Force { get; private set; }
        public float Delta { get; private set; }
        public Action<IPinchController> OnBeginPinch { get; set; }
        public Action<IPinchController> OnPinch { get; set; }
        public Action<IPinchController> OnEndPinch { get; set; }

        void Update()
        {
            if (Input.touchCount >= 2)
            {
                var data = new PinchData(Input.GetTouch(0), Input.GetTouch(1));
                if (!PinchStarted)
                {
                    PinchStarted = true;
                    StartPinchData = CurrentPinchData = data;
                    Force = Delta = 0f;
                    OnBeginPinch?.Invoke(this);
                    return;
                }
                Delta = data.Magnitude - CurrentPinchData.Magnitude;
                Force = data.Magnitude - StartPinchData.Magnitude;
                CurrentPinchData = data;
                OnPinch?.Invoke(this);
            }
            else if (PinchStarted)
            {
                PinchStarted = false;
                OnEndPinch?.Invoke(this);
            }
        }
    }
}
