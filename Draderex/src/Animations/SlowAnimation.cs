/*
 * Slides popup content down from a top offset into its resting position while the background fades
 * in, then slides it back up on close, taking 600 ms each way. Preparing records the content's
 * resting TranslationY. Appearing and Disappearing animate against that value, and Disposing puts
 * it back, so the four overrides share one field and must run in that order.
 */
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Pages;


namespace Draderex.Animations
{
    /// <summary>
    /// Slow animation.
    /// </summary>
    internal class SlowAnimation : FadeBackgroundAnimation
    {
        /// <summary>
        /// Resting vertical offset of the content. It is set in Preparing, refreshed in
        /// Disappearing and written back in Disposing.
        /// </summary>
        double _defaultTranslationY;

        /// <summary>
        /// Initializes a new instance of the <see cref="SlowAnimation"/> class.
        /// </summary>
        public SlowAnimation()
        {
            DurationIn = DurationOut = 600;
            EasingIn = Easing.CubicIn;
            EasingOut = Easing.CubicIn;
        }

        public override void Preparing(View content, PopupPage page)
        {
            base.Preparing(content, page);
            HidePage(page);

            if (content == null) return;
            _defaultTranslationY = content.TranslationY;
        }

        public override void Disposing(View content, PopupPage page)
        {
            base.Disposing(content, page);
            ShowPage(page);

            if (content == null) return;
            content.TranslationY = _defaultTranslationY;
        }

        public async override Task Appearing(View content, PopupPage page)
        {
            var tasks = new List<Task>();
            tasks.Add(base.Appearing(content, page));

            if (content != null)
            {
                var top = GetTopOffset(content, page);
                // The content is moved to the top offset before ShowPage, so the page reappears
                // with the content already away from its resting place.
                content.TranslationY = top;
                tasks.Add(content.TranslateTo(content.TranslationX, _defaultTranslationY, DurationIn, EasingIn));
            }

            ShowPage(page);
            await Task.WhenAll(tasks);
        }

        public async override Task Disappearing(View content, PopupPage page)
        {
            var tasks = new List<Task>();
            tasks.Add(base.Disappearing(content, page));

            if (content != null)
            {
                // Records the offset again at dismissal, so Disposing can return the content there
                // after the exit slide leaves it at the top offset.
                _defaultTranslationY = content.TranslationY;

                var top = GetTopOffset(content, page);
                tasks.Add(content.TranslateTo(content.TranslationX, top, DurationOut, EasingOut));
            }

            await Task.WhenAll(tasks);
        }

    }
}
