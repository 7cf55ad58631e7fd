namespace VALROVIA.NumberLine
{
    /// <summary>
    /// The line layout, read and written.
    /// </summary>
    public interface INumberLineParameters : INumberLineParametersGetters, INumberLineParamtersSetters
    {
    }
}
