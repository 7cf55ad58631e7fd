namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Read-only view of the line layout handed to views and calculators.
    /// </summary>
    public interface INumberLineParametersGetters
    {
        /// <summary>
        /// Define the number of graduations that can exist between factor of 10^tenPower .
        /// For instance, if you have 0.25 for instance between 2 and 1 (2 - 1.75 = 1.75 - 1.50 = 1.50 -  1.25 = 1.25 -  1 = 0.25) then the nteger tenPower have the value of 0.
        /// </summary>
        int GradutationTenPower { get; }
        /// <summary>
        /// Distance between 2 graduations / point
        /// </summary>
        double GraduationStep { get; }
        /// <summary>
        /// Position of original monted by the origin offset
        /// </summary>
        double OriginPosition { get; }
        /// <summary>
        /// Zoom appled to the line
        /// </summary>
        double LineZoom { get; }
        /// <summary>
        /// Step between 2 graduations on the line with the applied zoom
        /// </summary>
        double GraduationStepZoomed { get; }

    }
}
