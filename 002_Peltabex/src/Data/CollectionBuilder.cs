/*
 * Mutable type and name that a Collection copies on construction.
 */
namespace Peltabex.Data
{
  public class CollectionBuilder : BaseBuilder
  {
    public CollectionType Type { get; set; }
    public string Name { get; set; }
  }
}
