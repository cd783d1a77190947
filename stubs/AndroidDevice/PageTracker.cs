// Stand-in for what Xamarin.Forms' Android platform does for pages: Appearing/Disappearing as pages come and go, and laying them out on the screen.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace AndroidDevice
{
    sealed class PageTracker
    {
        List<Page> _appeared = new List<Page>();

        public void Clear() => _appeared = new List<Page>();

        /// <summary>Sends Disappearing to pages no longer shown and Appearing to pages newly shown, then lays out the screen.</summary>
        public void Update(Device device)
        {
            var root = Device.TopRoot();
            var visible = new List<Page>();
            if (root != null && Device.App?.MainPage != null)
            {
                AddVisible(root, visible);
            }

            foreach (var page in _appeared.AsEnumerable().Reverse())
            {
                if (!visible.Contains(page))
                {
                    page.SendDisappearing();
                }
            }

            var before = _appeared;
            _appeared = visible;
            foreach (var page in visible)
            {
                if (!before.Contains(page))
                {
                    page.SendAppearing();
                }
            }

            if (root != null)
            {
                LayOut(root);
            }

            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                LayOut(popup);
            }
        }

        /// <summary>The page a container shows: a flyout page's flyout when presented, else its detail; a navigation or tabbed page's current page.</summary>
        public static Page Shown(Page page)
        {
            while (true)
            {
                Page next;
                if (page is FlyoutPage flyout)
                {
                    next = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                }
                else
                {
                    next = CurrentPage(page);
                }

                if (next == null || next == page)
                {
                    return page;
                }

                page = next;
            }
        }

        static Page CurrentPage(Page page)
        {
            if (page is IPageContainer<Page> container)
            {
                return container.CurrentPage;
            }

            // MultiPage<T> (CarouselPage, TabbedPage) exposes CurrentPage typed by its children.
            var property = page.GetType().GetProperty("CurrentPage", BindingFlags.Instance | BindingFlags.Public);
            return property != null && typeof(Page).IsAssignableFrom(property.PropertyType) ? (Page)property.GetValue(page) : null;
        }

        static void AddVisible(Page page, List<Page> visible)
        {
            if (page == null || visible.Contains(page))
            {
                return;
            }

            visible.Add(page);
            if (page is FlyoutPage flyout)
            {
                if (flyout.IsPresented)
                {
                    AddVisible(flyout.Flyout, visible);
                }

                AddVisible(flyout.Detail, visible);
            }
            else
            {
                AddVisible(CurrentPage(page), visible);
            }
        }

        /// <summary>The whole screen in device-independent units (360x640 on the 1080x1920 phone at density 3).</summary>
        public static Rectangle Screen
        {
            get
            {
                var size = Xamarin.Forms.Device.Info.ScaledScreenSize;
                return new Rectangle(0, 0, size.Width, size.Height);
            }
        }

        /// <summary>Lays the page out on the whole screen, as the platform does, then paints canvases whose size changed.</summary>
        static void LayOut(Page page)
        {
            EnablePlatform(page);
            var screen = Screen;
            if (page.Bounds != screen)
            {
                page.Layout(screen);
            }

            // The platform gives a flyout page the bounds of its parts, and lays out a new detail.
            if (page is FlyoutPage flyout && (((IFlyoutPageController)flyout).DetailBounds != screen || flyout.Detail?.Bounds.Width <= 0))
            {
                ((IFlyoutPageController)flyout).FlyoutBounds = ((IFlyoutPageController)flyout).DetailBounds = screen;
                page.ForceLayout();
            }

            foreach (var canvas in Descendants(page).OfType<SKCanvasView>())
            {
                if (!canvas.IsVisible || canvas.Width <= 0 || canvas.Height <= 0)
                {
                    continue;
                }

                var width = (float)System.Math.Round(canvas.Width * SKCanvasView.Density);
                var height = (float)System.Math.Round(canvas.Height * SKCanvasView.Density);
                if (canvas.CanvasSize.Width != width || canvas.CanvasSize.Height != height)
                {
                    canvas.InvalidateSurface();
                }
            }
        }

        /// <summary>Marks every element as having its native view, as renderers do; without it Xamarin.Forms neither measures nor lays out.</summary>
        static void EnablePlatform(Element element)
        {
            foreach (var visual in Descendants(element).Prepend(element).OfType<VisualElement>())
            {
                if (!visual.IsPlatformEnabled)
                {
                    visual.IsPlatformEnabled = true;
                }
            }
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
