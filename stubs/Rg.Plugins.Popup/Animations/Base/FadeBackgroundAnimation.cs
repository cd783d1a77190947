// Stand-in for Rg.Plugins.Popup: the base of the app's popup animations; the stack never runs it, so it has no effect.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations.Base
{
    public class FadeBackgroundAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }

        public virtual void Preparing(View content, PopupPage page) { }

        public virtual void Disposing(View content, PopupPage page) { }

        public virtual Task Appearing(View content, PopupPage page) => Task.CompletedTask;

        public virtual Task Disappearing(View content, PopupPage page) => Task.CompletedTask;

        /// <summary>How far up the content must move to sit just above the page's top edge.</summary>
        protected double GetTopOffset(View content, Page page)
        {
            return -(content.Height + page.Height) / 2;
        }

        protected void HidePage(Page page)
        {
            page.IsVisible = false;
        }

        protected void ShowPage(Page page)
        {
            page.IsVisible = true;
        }
    }
}
