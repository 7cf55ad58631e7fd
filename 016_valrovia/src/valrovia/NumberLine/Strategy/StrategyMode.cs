namespace VALROVIA.NumberLine.Strategy
{
    /// <summary>
    /// The two strategy modes; Jump is the default value 0.
    /// </summary>
    public enum StrategyMode
    {
        Jump = 0,
        Target
    }
}
