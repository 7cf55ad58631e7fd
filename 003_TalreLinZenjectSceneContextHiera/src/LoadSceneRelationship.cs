namespace TalreLin.Zenject.SceneContextHierarchy
{
    /// <summary>
    /// Where the loaded scene's context goes: under no parent (None), under the loading context
    /// (Child), or under the loading context's parent (Sibling).
    /// </summary>
    public enum LoadSceneRelationship
    {
        None,
        Child,
        Sibling
    }
}
