// Stand-in for Rg.Plugins.Popup: the popup stack itself, worked on the main thread like the phone's UI.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Rg.Plugins.Popup.Services
{
    internal sealed class PopupStackNavigation : IPopupNavigation
    {
        readonly List<PopupPage> _stack = new List<PopupPage>();
        readonly object _gate = new object();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_gate) return _stack.ToArray(); }
        }

        /// <summary>Shows the page on top. A page already on the stack stays where it is.</summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            return OnMainThread(() =>
            {
                lock (_gate)
                {
                    if (_stack.Contains(page))
                        return;
                    _stack.Add(page);
                }
                Attach(page);
                page.SendAppearing();
            });
        }

        /// <summary>Removes the top popup; with none shown it does nothing.</summary>
        public Task PopAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                PopupPage top;
                lock (_gate)
                {
                    if (_stack.Count == 0)
                        return;
                    top = _stack[_stack.Count - 1];
                }
                Remove(top);
            });
        }

        public Task PopAllAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                var pages = PopupStack;
                for (int i = pages.Count - 1; i >= 0; i--)
                    Remove(pages[i]);
            });
        }

        /// <summary>Removes the page wherever it is on the stack; a page not on it is left alone.</summary>
        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            return OnMainThread(() => Remove(page));
        }

        void Remove(PopupPage page)
        {
            lock (_gate)
            {
                if (!_stack.Remove(page))
                    return;
            }
            page.SendDisappearing();
            Detach(page);
        }

        // The popup hangs under the app's main page: its DynamicResources resolve from the app, its
        // Navigation reaches the app's navigation, and the plain Page.OnBackButtonPressed answers
        // false (not handled) instead of popping a modal page.
        static void Attach(PopupPage page)
        {
            var app = Application.Current;
            Element parent = (Element)app?.MainPage ?? app;
            if (parent == null)
                return;
            page.Parent = parent;
            if (page.Navigation is NavigationProxy proxy && parent is Page parentPage)
                proxy.Inner = parentPage.Navigation;
        }

        static void Detach(PopupPage page)
        {
            if (page.Navigation is NavigationProxy proxy)
                proxy.Inner = null;
            page.Parent = null;
        }

        static Task OnMainThread(Action action)
        {
            if (IsInvokeRequired())
                return Device.InvokeOnMainThreadAsync(action);
            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }

        static bool IsInvokeRequired()
        {
            try
            {
                return Device.IsInvokeRequired;
            }
            catch (InvalidOperationException)
            {
                // Forms.Init has not run (no platform): there is no main thread to go to.
                return false;
            }
        }
    }
}
