/*
 * Which member kind a localized field targets: none, field or property.
 */
namespace VALROVIA.Glocalization
{
    public enum LocalizedFieldMemberType
    {
        None,
        Field,
        Property
    }
}
