/*
 * Accepts a configuration object; because it is contravariant in C, a handler for a base
 * configuration type also serves derived ones.
 */
namespace TalreLin.School.Core
{
    public interface IConfigurable<in C>
    {
        void Configure(C config);
    }
}
