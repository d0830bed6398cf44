using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Peltabex.Data.Sources
{
	/// <summary>
	/// Observable collection of items that may be loading.
	/// </summary>
	public interface IDataSource : INotifyCollectionChanged, INotifyPropertyChanged, ICollection
	{
		/// <summary>
		/// Raised whenever IsLoading changes so views can show or hide a spinner.
		/// </summary>
		event EventHandler LoadingChanged;

		bool IsLoading { get; }
		string Name { get; }
	}

	/// <summary>
	/// A data source of T items.
	/// </summary>
	public interface IDataSource<T> : IDataSource
	{
	}
}
