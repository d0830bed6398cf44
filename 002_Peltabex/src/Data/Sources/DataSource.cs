/*
 * Observable list used as a bindable data source: every IList and ICollection member delegates to
 * an EnhancedObervableCollection, whose change events are re-raised with this object as the
 * sender. Subclasses fill Items and toggle IsLoading, which raises both PropertyChanged and
 * LoadingChanged so that bindings and plain event listeners both hear about loading changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Peltabex.Lib;
using System;

namespace Peltabex.Data.Sources
{
	public class DataSource<T> : IList<T>, INotifyCollectionChanged, INotifyPropertyChanged, IDataSource<T>, ICollection
	{
		public event NotifyCollectionChangedEventHandler CollectionChanged;
		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler LoadingChanged;

		private bool _isLoading;
		public bool IsLoading {
			get => _isLoading;

			// Only a real change raises events, so setting the same value twice notifies nobody;
			// PropertyChanged fires before LoadingChanged.
			protected set {
				if (_isLoading != value) {
					_isLoading = value;

					OnPropertyChanged(nameof(IsLoading));

					LoadingChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		private string _name;
		public string Name {
			get => _name;

			set {
				// The static object.Equals handles null on either side.
				if(!Equals(_name, value)) {
					_name = value;
					OnPropertyChanged();
				}
			}
		}

		public bool IsEmpty => Items.Count == 0;

		protected EnhancedObervableCollection<T> Items { get; set; } = new EnhancedObervableCollection<T>();

		public DataSource()
		{
			// Forwarding with this as the sender means handlers see the data source rather than
			// the inner collection.
			Items.CollectionChanged += (sender, e) => CollectionChanged?.Invoke(this, e);
		}

		/// <summary>
		/// The base version only empties Items and leaves Name and IsLoading as they are.
		/// </summary>
		public virtual void Reset()
		{
			Items.Clear();
		}

		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public int Count => Items.Count;

		public T this[int index] {
			get => Items[index];
			set => Items[index] = value;
		}

		public int IndexOf(T item)
		{
			return Items.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			Items.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			Items.RemoveAt(index);
		}

		public void Add(T item)
		{
			Items.Add(item);
		}

		public void Clear()
		{
			Items.Clear();
		}

		public bool Contains(T item)
		{
			return Items.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			Items.CopyTo(array, arrayIndex);
		}

		public bool Remove(T item)
		{
			return Items.Remove(item);
		}

		public bool IsReadOnly => ((ICollection<T>)Items).IsReadOnly;

		public IEnumerator<T> GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)Items).GetEnumerator();
		}

		object ICollection.SyncRoot => ((ICollection)Items).SyncRoot;
		bool ICollection.IsSynchronized => ((ICollection)Items).IsSynchronized;

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)Items).CopyTo(array, index);
		}
	}
}
