/*
 * Mutable name and colour holder read by TaskCategory's builder constructor.
 */
namespace Peltabex.Data
{
    public class TaskCategoryBuilder : BaseBuilder
    {
        // Properties
        public string Name { get; set; }
        public string HexColor { get; set; }
    }
}
