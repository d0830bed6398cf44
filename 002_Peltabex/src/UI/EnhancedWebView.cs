/*
 * Hosts a renderer-backed web view and tracks its loads. LoadSourceAsync files a pending task
 * under the source's Id and sets Source. The renderer, attached through the controller interface,
 * reports each load as finished, failed or cancelled, which completes that task and drops it. The
 * renderer also asks HandleNavigation about each link. NavigateCommand may take a link over, and
 * Navigating handlers get the last say on cancelling.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Peltabex.UI
{
	public abstract class EnhancedWebViewSource
	{
		/// <summary>
		/// Each source gets a fresh Id unless one is passed in; the Id, not the Uri, is what ties a
		/// renderer report to a pending load.
		/// </summary>
		public EnhancedWebViewSource(Uri uri) : this(uri, Guid.NewGuid())
		{
		}

		public EnhancedWebViewSource(Uri uri, Guid id)
		{
			Id = id;
			Uri = uri;
		}

		public Guid Id { get; }

		public Uri Uri { get; }
	}

	public class HtmlSource : EnhancedWebViewSource
	{
		/// <summary>
		/// The Uri is filename resolved against baseUri. For example, a base ending in docs/ with
		/// a.html gives docs/a.html, but a base without the trailing slash replaces its last
		/// segment.
		/// </summary>
		public HtmlSource(string source, Uri baseUri, string filename) : base(new Uri(baseUri, filename))
		{
			Html = source;
			BaseUri = baseUri;
		}

		public string Html { get; }

		public Uri BaseUri { get; }
	}

	public class UriSource : EnhancedWebViewSource {
		public UriSource(Uri uri) : base(uri)
		{}
		/// <summary>
		/// Reusing a known Id makes reports for this source resolve the load registered under that
		/// Id.
		/// </summary>
		public UriSource(Uri uri, Guid id) : base(uri, id)
		{}
	}

	public class NavigationException : Exception {
		public NavigationException(string message) : base(message) {}
	}

	public class EnhancedWebView : View, IEnhancedWebViewController
	{
		public static readonly BindableProperty AutosizeHeightProperty = BindableProperty.Create(nameof(AutosizeHeight), typeof(bool), typeof(EnhancedWebView), false, defaultBindingMode: BindingMode.OneWay);
		public static readonly BindableProperty AutoLinkEnabledProperty = BindableProperty.Create(nameof(AutoLinkEnabled), typeof(bool), typeof(EnhancedWebView), true, defaultBindingMode: BindingMode.OneWay);
		public static readonly BindableProperty NavigateCommandProperty = BindableProperty.Create(nameof(NavigateCommand), typeof(ICommand), typeof(EnhancedWebView), null, defaultBindingMode: BindingMode.OneWay);
		public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(EnhancedWebViewSource), typeof(EnhancedWebView), null, defaultBindingMode: BindingMode.OneWay);

		public bool AutosizeHeight {
            set { SetValue(AutosizeHeightProperty, value); }
            get { return (bool)GetValue(AutosizeHeightProperty); }
        }


        public bool AutoLinkEnabled
        {
            set { SetValue(AutoLinkEnabledProperty, value); }
            get { return (bool)GetValue(AutoLinkEnabledProperty); }
        }

		public ICommand NavigateCommand
		{
			set { SetValue(NavigateCommandProperty, value); }
			get { return (ICommand)GetValue(NavigateCommandProperty); }
		}

		public EnhancedWebViewSource Source
		{
			set { SetValue(SourceProperty, value); }
			get { return (EnhancedWebViewSource)GetValue(SourceProperty); }
		}

		public EventHandler<CancellableNavigationEventArgs> Navigating;

        /// <summary>
        /// Set and cleared by the renderer through the controller interface; Eval dereferences it,
        /// so a renderer must be attached first.
        /// </summary>
        IEnhancedWebViewRenderer _renderer;

        /// <summary>
        /// Loads started by LoadSourceAsync, keyed by source Id; an entry leaves once the renderer
        /// reports it finished, failed or cancelled.
        /// </summary>
        Dictionary<Guid, TaskCompletionSource<bool>> _pendingNavigations = new Dictionary<Guid, TaskCompletionSource<bool>>();
         
        void IEnhancedWebViewController.ClearRenderer()
        {
            _renderer = null;
        }

        void IEnhancedWebViewController.SetRenderer(IEnhancedWebViewRenderer renderer)
        {
            _renderer = renderer;
        }

        /// <summary>
        /// Returns true to cancel the renderer's own navigation. With NavigateCommand set, an https
        /// link it can execute is executed and cancelled. A file or tel link skips the command.
        /// Navigating handlers run last and can still set or clear Cancel.
        /// </summary>
        bool IEnhancedWebViewController.HandleNavigation(Uri uri, NavigationType type)
        {
            var args = new CancellableNavigationEventArgs(uri, type);

            if (NavigateCommand != null && AllowNavigationToUri(uri) && NavigateCommand.CanExecute(uri))
            {
                args.Cancel = true;
                NavigateCommand.Execute(uri);
            }

            Navigating?.Invoke(this, args);

            return args.Cancel;
        }

        /// <summary>
        /// Links with these schemes are never handed to NavigateCommand; they are compared
        /// case-insensitively.
        /// </summary>
        static readonly string[] InternalUriSchemes = { "file", "x-apple-data-detectors", "tel" };

        void IEnhancedWebViewController.OnNavigationStarted(EnhancedWebViewSource source)
        {
            // A report for the source already set leaves Source alone; a different source, or
            // null, becomes the new Source.
            if (Source?.Id == source?.Id)
            {
                return;
            }

            Source = source;
        }

        void IEnhancedWebViewController.OnNavigationFinished(EnhancedWebViewSource source)
        {
            TaskCompletionSource<bool> tcs;
            // Only loads started by LoadSourceAsync have an entry; reports for other sources
            // change nothing.
            if (_pendingNavigations.TryGetValue(source.Id, out tcs))
            {
                tcs.TrySetResult(true);
                _pendingNavigations.Remove(source.Id);
            }
        }

        void IEnhancedWebViewController.OnNavigationFailed(EnhancedWebViewSource source, Exception ex)
        {
            TaskCompletionSource<bool> tcs;
            if (_pendingNavigations.TryGetValue(source.Id, out tcs))
            {
                // The awaiting caller of LoadSourceAsync sees the renderer's exception.
                tcs.TrySetException(ex);
                _pendingNavigations.Remove(source.Id);
            }
        }

        void IEnhancedWebViewController.OnNavigationCancelled(EnhancedWebViewSource source)
        {
            TaskCompletionSource<bool> tcs;
            if (_pendingNavigations.TryGetValue(source.Id, out tcs))
            {
                tcs.TrySetCanceled();
                _pendingNavigations.Remove(source.Id);
            }
        }

		void IEnhancedWebViewController.ContentSizeChange(Size size)
		{
			// Only the height follows the content size reported by the renderer; width is not
			// used.
			HeightRequest = size.Height;
		}

		public Task LoadSourceAsync(EnhancedWebViewSource source)
		{
			var tcs = new TaskCompletionSource<bool>();
			// Add throws if a load with the same Id is still pending. The entry goes in before
			// Source is set, so a report raised during the set still finds it.
			_pendingNavigations.Add(source.Id, tcs);
			Source = source;
			return tcs.Task;
		}

		public void Eval(string javascript)
		{
			_renderer.Eval(javascript);
		}

		/// <summary>
		/// Returning false keeps the link away from NavigateCommand and leaves it to the renderer.
		/// </summary>
		protected virtual bool AllowNavigationToUri(Uri uri)
		{
			foreach (var internalUriSchema in InternalUriSchemes)
			{
				if (string.Equals(uri.Scheme, internalUriSchema, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}

			return true;
		}
	}
}
