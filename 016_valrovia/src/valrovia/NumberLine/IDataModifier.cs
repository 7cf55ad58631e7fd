/*
 * Modifies data of type T in place through a ref parameter, with a flag to enable the modifier.
 */
namespace VALROVIA.NumberLine
{
	public interface IDataModifier<T>
	{
		bool ModifierEnabled { get; set; }

		void ModifyData(ref T _data);
	}
} 
