/*
 * Runs the same slide-and-fade popup sequence as SlowAnimation, but takes 300 ms each way. The
 * content starts at a top offset and eases back to the TranslationY saved in Preparing while the
 * background fade runs alongside. On close it slides back to that offset.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Pages;

namespace Draderex.Animations
{
    internal class UserAnimation : FadeBackgroundAnimation
    {
        /// <summary>
        /// Resting TranslationY shared by the overrides. Disposing writes it back because the exit
        /// slide leaves the content at the top offset.
        /// </summary>
        double _defaultTranslationY;
        public UserAnimation()
        {
            DurationIn = DurationOut = 300;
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
                content.TranslationY = top;
                // Both easings are CubicIn, so the movement starts slowly and speeds up toward the
                // resting position.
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
                _defaultTranslationY = content.TranslationY;

                var top = GetTopOffset(content, page);
                tasks.Add(content.TranslateTo(content.TranslationX, top, DurationOut, EasingOut));
            }

            // Completes only when both the base fade and the slide have finished.
            await Task.WhenAll(tasks);
        }

    }
}
