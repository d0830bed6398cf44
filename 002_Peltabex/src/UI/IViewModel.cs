using System.ComponentModel;

namespace Peltabex.UI
{
	/// <summary>
	/// Common base of the view models; pages bind to it through INotifyPropertyChanged.
	/// </summary>
	public interface IViewModel : INotifyPropertyChanged
	{
	}
}
