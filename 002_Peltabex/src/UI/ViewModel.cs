/*
 * Base classes for view models that raise property-change notifications and give each subclass a
 * logger tagged with its own type. The generic form also holds a model set through LoadModel.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autofac;
using Xamarin.Forms;
using Serilog;

namespace Peltabex.UI
{
	public abstract class ViewModel : IViewModel, INotifyPropertyChanged
	{
		private Serilog.ILogger _logger;

		protected Serilog.ILogger Logger
		{
			// Created on first use; GetType returns the runtime subclass, so log entries carry the
			// concrete type as SourceContext.
			get { return _logger ?? (_logger = Serilog.Log.ForContext("SourceContext", GetType())); }
		}


		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected void OnPropertyChanged(params string[] propertyNames)
		{
			foreach (var propertyName in propertyNames)
			{
				OnPropertyChanged(propertyName);
			}
		}

		#endregion

	}

	public abstract class ViewModel<T> : ViewModel
	{
		private T _model;
		public T Model
		{
			get { return _model; }
			private set { _model = value; OnPropertyChanged("Model"); }
		}

		public ViewModel() : base() { }
		public ViewModel(T model) : this()
		{
			// LoadModel is virtual and is called from this constructor, so an override runs before
			// the derived constructor's body.
			LoadModel(model);
		}

		protected virtual void LoadModel(T model)
		{
			Model = model;
		}
	}
}
