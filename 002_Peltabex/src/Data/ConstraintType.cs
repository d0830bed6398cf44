/*
 * Distinguishes having no constraint from having a list constraint.
 */
namespace Peltabex.Data
{
	public enum ConstraintType
	{
		None,
		List
	}
}
