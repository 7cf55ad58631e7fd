/*
 * Exposes pinch state: whether a pinch is active, PinchData at the start and at the current
 * moment, Force and Delta. Begin, update and end callbacks each receive the controller.
 */
using System;
using UnityEngine;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Class to handle two fingers pinch gesture
    /// </summary>
    public interface IPinchController
    {
        bool        PinchStarted { get; }
        PinchData   StartPinchData { get; }
        PinchData   CurrentPinchData { get; }
        float       Force { get; }
        float       Delta{ get; }
        Action<IPinchController>   OnBeginPinch { get; set; }
        Action<IPinchController>   OnPinch { get; set; }
        Action<IPinchController>   OnEndPinch { get; set; }
    }
}
