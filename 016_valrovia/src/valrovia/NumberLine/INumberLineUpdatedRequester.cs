namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Receives a callback whenever a number line changes.
    /// </summary>
    public interface INumberLineUpdatedRequester
    {
        /// <summary>
        /// Call when the number line is updated
        /// </summary>
        /// <param name="_numberline"></param>
        void   NumberLineUpdated( INumberLine _numberline );
    }
}
