namespace Peltabex.Droid.Lib
{
    /// <summary>
    /// Marks a span that already routes its clicks to a handler, so HtmlTools does not wrap it again.
    /// </summary>
    public interface IClickableObjectHandler
    {
    }
}
