namespace Peltabex.UI
{
	/// <summary>
	/// Basic command set for a view renderer.
	/// </summary>
	public interface IEnhancedWebViewRenderer
	{
		void Eval (string javascript);
	}
}
