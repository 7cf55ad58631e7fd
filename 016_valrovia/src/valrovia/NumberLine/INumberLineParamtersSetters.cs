namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Write side of the line parameters; callers read the results back through the getters.
    /// </summary>
    public interface INumberLineParamtersSetters
    {
        /// <summary>
        /// Define the number of graduations that can exist between factor of 10^tenPower .
        /// For instance, if you have 0.25 for instance between 2 and 1 (2 - 1.75 = 1.75 - 1.50 = 1.50 -  1.25 = 1.25 -  1 = 0.25) then the nteger tenPower have the value of 0.
        /// </summary>
        void SetGraduationTenPower( int _tenPower );
        /// <summary>
        /// Define the distance between 2 graduations on number line
        /// </summary>
        /// <param name="_graduationStep"></param>
        void SetGraduationStep( double _graduationStep );
        /// <summary>
        /// Define the origin position
        /// </summary>
        /// <param name="_originPosition"></param>
        void SetOriginPosition( double _originPosition );
        /// <summary>
        /// Zoom scales the distance between graduations, so changing it alters the zoomed step read
        /// back through the getters.
        /// </summary>
        void SetLineZoom( double _lineZoom );
    }
}
