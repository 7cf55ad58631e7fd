/*
 * Pipe carrying an integer value and place, a Transform and an active toggle, which raises
 * separate events for creation by click and for creation by input with an integer; the generic
 * form also adds IPipe<T>.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Pipes2D
{
    public interface IPipeButton : IPipe
    {
        int Value { get; }
        int Place { get; }
        Transform Transform { get; }

        event Action<IPipeButton> onCreateByClick;
        event Action<IPipeButton, int> onCreateByInput;

        void SetActive(bool active);
    }

    /// <summary>
    /// Pipe button that creates T objects.
    /// </summary>
    public interface IPipeButton<T> : IPipeButton, IPipe<T>
    {
    }
}
