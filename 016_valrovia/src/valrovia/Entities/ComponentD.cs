/*
 * Entity component type that adds no members to ScriptableEntityComponent.
 */
namespace VALROVIA.Entities
{
    public class ComponentD : ScriptableEntityComponent
    {
    }
}
