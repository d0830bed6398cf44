/*
 * Kinds of collection a record can belong to: deal or case.
 */
namespace Peltabex.Data
{
	public enum CollectionType
	{
		Deal,
		Case
	}
}
