/*
 * Bare entity and builder pair holding only ID and Expanded.
 */
namespace Peltabex.Data
{
	public class EmptyData : Entity<EmptyDataBuilder>
	{
		public EmptyData() : base()
		{
		}
	}

	public class EmptyDataBuilder : BaseBuilder
	{
		public EmptyDataBuilder() : base()
		{
		}
	}

}
