namespace VALROVIA.Entities
{
	/// <summary>
	/// A component an entity holds and looks up by type.
	/// </summary>
	public interface IEntityComponent
	{
	}
}
