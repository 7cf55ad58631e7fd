namespace VALROVIA.Core.Framework
{
    /// <summary>
    /// Lets interfaces of ScriptableObject assets expose the asset's name.
    /// </summary>
    public interface IScriptableObject
    {
        string name { get; }
    }
}
