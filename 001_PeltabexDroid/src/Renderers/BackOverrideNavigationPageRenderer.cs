/*
 * Lets the current page of a NavigationPage take over the toolbar's back (navigation) button on
 * Android. The base renderer's private toolbar is read through reflection, and this renderer
 * registers itself as that toolbar's navigation click listener after every layout pass and
 * configuration change, first detaching from any toolbar it held before. A click goes to the
 * current page's PerformNavigateBack when that page implements IBackButtonOverride and sets
 * OverrideBackButtonBehavior; otherwise the base click handling runs. Disposing detaches the
 * listener.
 */
using System.Reflection;
using Android.Content.Res;
using Android.Views;
using Android.Support.V7.Widget;
using Peltabex.UI;
using Xamarin.Forms.Platform.Android.AppCompat;
using View = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.NavigationPage), typeof(Peltabex.Droid.Renderers.BackOverrideNavigationPageRenderer))]

namespace Peltabex.Droid.Renderers
{
    public class BackOverrideNavigationPageRenderer : NavigationPageRenderer, View.IOnClickListener
    {
        private static readonly FieldInfo ToolbarFieldInfo;
        private Toolbar _toolbar;
        
        static BackOverrideNavigationPageRenderer()
        {
            // The private field is looked up once for the type and then read per instance in
            // GetToolbarInstance.
            ToolbarFieldInfo = typeof(NavigationPageRenderer).GetField("_toolbar", BindingFlags.NonPublic | BindingFlags.Instance);
        }
        
        public void OnClick(View v)
        {
            if (Element.CurrentPage is IBackButtonOverride pageBackButtonOverride 
                && pageBackButtonOverride.OverrideBackButtonBehavior) {
                
                pageBackButtonOverride.PerformNavigateBack();
            }
            else {
                base.OnClick(v);
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Re-reading after every layout keeps _toolbar pointing at whichever toolbar the base
            // field holds now.
            UpdateToolbarInstance();
        }

        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            UpdateToolbarInstance();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveToolbarInstance();
            }

            base.Dispose(disposing);
        }
        
        private void UpdateToolbarInstance()
        {
            // Detaching first means an earlier toolbar no longer routes its clicks to this
            // renderer.
            RemoveToolbarInstance();
            GetToolbarInstance();
        }

        private void GetToolbarInstance()
        {
            _toolbar = (Toolbar)ToolbarFieldInfo.GetValue(this);
            _toolbar.SetNavigationOnClickListener(this);
        }

        private void RemoveToolbarInstance()
        {
            if (_toolbar != null)
            {
                _toolbar.SetNavigationOnClickListener(null);
                _toolbar = null;
            }
        }
    }
}
