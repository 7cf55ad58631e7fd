using System;

namespace TalreLin.School.Core.Tools.Pipes2D
{
    /// <summary>
    /// Pipe that creates numbers by click or by typed input.
    /// </summary>
    public interface IPipe
    {
        event Action<IPipe> onClick;

        Type pipeType { get; }

        /// <summary>
        /// Tells whether CreateNumsByInput applies.
        /// </summary>
        bool UseNumericalInput { get; }

        void CreateNumsByInput(int val);

        void CreateNumByClick();
    }

    /// <summary>
    /// Pipe that creates T objects (its pipeType).
    /// </summary>
    public interface IPipe<T> : IPipe
    {
    }
}
