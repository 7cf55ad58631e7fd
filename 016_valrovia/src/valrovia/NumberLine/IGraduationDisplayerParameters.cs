/*
 * Joins the getter and setter interfaces for graduation display parameters.
 */
namespace VALROVIA.NumberLine
{
	public interface IGraduationDisplayerParameters : IGraduationDisplayerParametersGetters, IGraduationDisplayerParametersSetters
	{
	}
}
