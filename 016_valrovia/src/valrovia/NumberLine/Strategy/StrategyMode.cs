namespace VALROVIA.NumberLine.Strategy
{
    /// <summary>
    /// The two strategy modes; Jump is the default value 0.
    /// </summary>
    public enum StrategyMode
    {
        Jump = 0,
        Target,
        /// <summary>A click with no last point: a new strategy starts.</summary>
        NEW,
        /// <summary>A click after a last point: the chain goes on.</summary>
        NEW_CHAIN
    }
}
