/*
 * Base page that loads data each time it appears and can take over the hardware back button.
 * OnAppearing calls LoadDataAsync with a first-appearance flag derived from IsLoaded, which is set
 * only after a load completes without an exception; a failed load goes to LoadDataExceptionAsync
 * instead. When OverrideBackButtonBehavior is true, a back press runs BeforeNavigateBackAsync and,
 * only if it returns true, DismissAsync, with both continuations on the captured UI
 * synchronization context. DismissAsync removes the page from whichever container holds it: a
 * modal navigation page, a navigation stack or the modal stack.
 */
#nullable enable annotations
using Peltabex.Lib;
using System;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Xamarin.Forms;
using static System.Diagnostics.Debug;

namespace Peltabex.UI
{
	[ContentProperty(nameof(Content))]
	public class PeltabexContentPage : ContentPage, IBackButtonOverride
	{
		public static readonly BindableProperty BackButtonStyleProperty = BindableProperty.Create(
			nameof(BackButtonStyle),
			typeof(BackButtonStyle),
			typeof(PeltabexContentPage),
			BackButtonStyle.Default);

		private ILogger? _logger;
		/// <summary>
		/// The logger is created on first use and tagged with the runtime subclass name, so each
		/// derived page logs under its own type.
		/// </summary>
		protected ILogger Logger => _logger ?? (_logger = Log.ForContext(
		                                                                  "SourceContext",
		                                                                  GetType().Name,
		                                                                  false));
		
		public BackButtonStyle BackButtonStyle
		{
			get => (BackButtonStyle)GetValue(BackButtonStyleProperty);
			set => SetValue(BackButtonStyleProperty, value);
		}

		public static readonly BindableProperty PopGestureEnabledProperty = BindableProperty.Create(
			nameof(PopGestureEnabled),
			typeof(bool),
			typeof(PeltabexContentPage),
			true);

		public bool OverrideBackButtonBehavior
		{
			get => (bool)GetValue(OverrideBackButtonBehaviorProperty);
			set => SetValue(OverrideBackButtonBehaviorProperty, value);
		}

		public bool PopGestureEnabled
		{
			get => (bool)GetValue(PopGestureEnabledProperty);
			set => SetValue(PopGestureEnabledProperty, value);
		}

		public void PerformNavigateBack()
		{
			// Note that this cannot called ConfigureAwait(false) as it continues on the main thread and the lambda must be called on that thread
			// A failure to go back is logged, not lost.
			BeforeNavigateBackAsync().ContinueWith(async arg =>
			{
				// Reading Result on a faulted BeforeNavigateBackAsync task throws inside this
				// lambda, so that fault reaches the OnlyOnFaulted continuation through Unwrap, as
				// does any fault from DismissAsync.
				if(arg.Result)
					await DismissAsync();
			}, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap()
				.ContinueWith(arg => Logger.TraceException(arg.Exception), TaskContinuationOptions.OnlyOnFaulted);
		}
		
		public static readonly BindableProperty OverrideBackButtonBehaviorProperty = BindableProperty.Create(
			nameof(OverrideBackButtonBehavior),
			typeof(bool),
			typeof(PeltabexContentPage),
			false);

		protected bool IsLoaded { get; private set; }

		protected virtual Task LoadDataAsync(bool isFirstAppearance) => Peltabex.Lib.TaskExtensions.CompletedTask;

		protected virtual async Task LoadDataExceptionAsync(Exception ex)
		{
			Logger.TraceException(ex);
			await this.DisplayExceptionAlert(ex, "An error occured while loading data");
		}

		protected virtual Task<bool> BeforeNavigateBackAsync() => Task.FromResult(true);

		/// <summary>
		/// The explicit interface member forwards to the virtual method, so subclasses override
		/// only one method.
		/// </summary>
		Task<bool> IBackButtonOverride.BeforeNavigateBackAsync() => BeforeNavigateBackAsync();

		protected override bool OnBackButtonPressed()
		{
			if(OverrideBackButtonBehavior)
			{
				PerformNavigateBack();
				// Handled here: dismissal runs asynchronously once BeforeNavigateBackAsync allows it.
				return true;
			}

			return base.OnBackButtonPressed();
		}

		protected virtual Task DismissAsync()
		{
			if(Parent is ModalNavigationPage peltabexModalNavigationPage)
				return peltabexModalNavigationPage.PopOrDismissAsync(true);

			// NOTE: Handle if it's in a nav page because it may not be a modal
			if(Parent is NavigationPage navigationPage)
			{
				// The last page on the stack is the visible one and is popped; a page lower in the
				// stack is removed without a transition.
				if(navigationPage.Navigation.NavigationStack.Last() == this)
					return navigationPage.PopAsync();
				if(navigationPage.Navigation.NavigationStack.Contains(this))
				{
					navigationPage.Navigation.RemovePage(this);
					return Task.CompletedTask;
				}
			}
			else if(Navigation.ModalStack.Last() == this)
				// if currently presented modally, pop off the stack
				return Navigation.PopModalAsync();

			// Reached when the parent navigation page does not contain this page. Outside a
			// navigation page, Last() on an empty modal stack throws InvalidOperationException
			// before this line is reached.
			throw new Exception("Cannot dismiss");
		}

		protected override void OnAppearing()
		{
			Logger.Trace();

			base.OnAppearing();

			// On the first appearance !IsLoaded passes true, and after a successful load later
			// appearances pass false. A failed load leaves IsLoaded false, so the next appearance
			// passes true again.
			LoadDataAsync(!IsLoaded).ContinueWith(async arg =>
			{
				// The continuation runs for every outcome; on a fault, Exception holds an
				// AggregateException wrapping the original error.
				if(arg.Exception is {} ex)
					await LoadDataExceptionAsync(ex);
				else
					IsLoaded = true;
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		protected override void OnDisappearing()
		{
			Logger.Trace();

			base.OnDisappearing();
		}

		public PeltabexContentPage()
		{
			// Hide the back button text
			NavigationPage.SetBackButtonTitle(this, string.Empty);
		}
	}
}
