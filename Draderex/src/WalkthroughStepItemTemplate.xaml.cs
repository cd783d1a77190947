/*
 * Shows one walkthrough step whose header, description, main image, next and skip button images
 * and seven point images are all set through string bindable properties. Each property's change
 * callback copies the new value straight onto a named XAML element, so the elements are not bound
 * in markup to these properties. The constructor builds the XAML, hides the main image and both
 * labels by zeroing their opacity, and sizes the footer row by platform and device model.
 * AnimateIn fades and scales those three elements back in, and OnDisappearing hides them again, so
 * they stay invisible whenever the page is shown until AnimateIn runs.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkthroughStepItemTemplate : ContentPage
    {
        #region Bindable Property

        /// <summary>
        /// The callback writes into DescriptionLabel; because the default is string.Empty and
        /// callbacks fire only on a real change, setting Text to an empty string on a fresh page
        /// leaves the label with whatever the XAML gave it.
        /// </summary>
        public static BindableProperty TextProperty =
            BindableProperty.Create(
                "Text",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).DescriptionLabel.Text = (string)newValue;
                });

        /// <summary>
        /// Same pattern as Text, but it targets HeaderLabel, which is one of the three elements
        /// AnimateIn reveals.
        /// </summary>
        public static BindableProperty HeaderProperty =
            BindableProperty.Create(
                "Header",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).HeaderLabel.Text = (string)newValue;
                });

        /// <summary>
        /// The registered name is "NextSrc", matching the CLR property rather than this field, and
        /// the string becomes an ImageSource through its implicit conversion from string, read as a
        /// file name or URI.
        /// </summary>
        public static BindableProperty NextImgSourceProperty =
            BindableProperty.Create(
                "NextSrc",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).imgNext.Source = (string)newValue;
                });

        /// <summary>
        /// Feeds imgSkip the same way; the skip image is never hidden by ResetAnimation, so it is
        /// visible as soon as a source is set.
        /// </summary>
        public static BindableProperty SkipImgSourceProperty =
            BindableProperty.Create(
                "SkipSrc",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).imgSkip.Source = (string)newValue;
                });

        /// <summary>
        /// Feeds ImageIcon, the only image that ResetAnimation hides and AnimateIn reveals.
        /// </summary>
        public static BindableProperty ImageSourceProperty =
            BindableProperty.Create(
                "ImageSrc",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).ImageIcon.Source = (string)newValue;
                });

        /// <summary>
        /// The seven point properties share one pattern, each driving exactly one imgPointNN
        /// element, so a caller picks which point images to show per step.
        /// </summary>
        public static BindableProperty ImgPoint01SourceProperty =
            BindableProperty.Create(
                "Point01Src",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).imgPoint01.Source = (string)newValue;
                });

        public static BindableProperty ImgPoint02SourceProperty =
            BindableProperty.Create(
                "Point02Src",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).imgPoint02.Source = (string)newValue;
                });

        public static BindableProperty ImgPoint03SourceProperty =
            BindableProperty.Create(
                "Point03Src",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).imgPoint03.Source = (string)newValue;
                });

        public static BindableProperty ImgPoint04SourceProperty =
            BindableProperty.Create(
                "Point04Src",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).imgPoint04.Source = (string)newValue;
                });

        public static BindableProperty ImgPoint05SourceProperty =
            BindableProperty.Create(
                "Point05Src",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).imgPoint05.Source = (string)newValue;
                });

        public static BindableProperty ImgPoint06SourceProperty =
            BindableProperty.Create(
                "Point06Src",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).imgPoint06.Source = (string)newValue;
                });

        /// <summary>
        /// Last of the point properties; adding an eighth means a new field, wrapper and XAML
        /// element named to match.
        /// </summary>
        public static BindableProperty ImgPoint07SourceProperty =
            BindableProperty.Create(
                "Point07Src",
                typeof(string),
                typeof(WalkthroughStepItemTemplate), string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((WalkthroughStepItemTemplate)bindable).imgPoint07.Source = (string)newValue;
                });

        #endregion

        #region Public Properties

        /// <summary>
        /// Going through SetValue, rather than touching DescriptionLabel directly, is what makes
        /// the change callback run, for both code and binding assignments.
        /// </summary>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        public string Header
        {
            get
            {
                return (string)GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        public string NextSrc
        {
            get
            {
                return (string)GetValue(NextImgSourceProperty);
            }
            set
            {
                SetValue(NextImgSourceProperty, value);
            }
        }

        public string SkipSrc
        {
            get
            {
                return (string)GetValue(SkipImgSourceProperty);
            }
            set
            {
                SetValue(SkipImgSourceProperty, value);
            }
        }

        public string ImageSrc
        {
            get
            {
                return (string)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        public string Point01Src
        {
            get
            {
                return (string)GetValue(ImgPoint01SourceProperty);
            }
            set
            {
                SetValue(ImgPoint01SourceProperty, value);
            }
        }

        public string Point02Src
        {
            get
            {
                return (string)GetValue(ImgPoint02SourceProperty);
            }
            set
            {
                SetValue(ImgPoint02SourceProperty, value);
            }
        }

        public string Point03Src
        {
            get
            {
                return (string)GetValue(ImgPoint03SourceProperty);
            }
            set
            {
                SetValue(ImgPoint03SourceProperty, value);
            }
        }

        public string Point04Src
        {
            get
            {
                return (string)GetValue(ImgPoint04SourceProperty);
            }
            set
            {
                SetValue(ImgPoint04SourceProperty, value);
            }
        }

        public string Point05Src
        {
            get
            {
                return (string)GetValue(ImgPoint05SourceProperty);
            }
            set
            {
                SetValue(ImgPoint05SourceProperty, value);
            }
        }

        public string Point06Src
        {
            get
            {
                return (string)GetValue(ImgPoint06SourceProperty);
            }
            set
            {
                SetValue(ImgPoint06SourceProperty, value);
            }
        }

        public string Point07Src
        {
            get
            {
                return (string)GetValue(ImgPoint07SourceProperty);
            }
            set
            {
                SetValue(ImgPoint07SourceProperty, value);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first, since ResetAnimation and FooterGridRow reach
        /// XAML-named elements that are unset before it.
        /// </summary>
        public WalkthroughStepItemTemplate()
        {
            InitializeComponent();

            ResetAnimation();

            // Every platform other than Android takes the else branch and consults App.IosModel;
            // only the Iphone_X value gives the footer row a height of 20, all other cases give 0.
            if (Device.RuntimePlatform == "Android")
            {
                FooterGridRow.Height = 0;
            }
            else
            {
                if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    FooterGridRow.Height = 20;
                }
                else
                {
                    FooterGridRow.Height = 0;
                }
            }
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Hiding the three elements on the way out means a page shown again starts invisible,
        /// ready for the next AnimateIn call.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ResetAnimation();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The three animations run at once, so the task ends when the slowest finishes; the image
        /// uses 500 ms, the labels 700 ms.
        /// </summary>
        public async Task AnimateIn()
        {
            await Task.WhenAll(new[]
                {
                    AnimateItem(ImageIcon, 500),
                    AnimateItem(HeaderLabel, 700),
                    AnimateItem(DescriptionLabel, 700)
                });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Scale-up and fade start together; the fade takes half the duration (integer division, so
        /// 500 gives 250 ms and 700 gives 350 ms), after which the scale back to 1 starts while the
        /// scale to 1.5 is still running. The scale-down task is not awaited, so the returned task
        /// can finish before the element reaches scale 1.
        /// </summary>
        async Task AnimateItem(View uiElement, uint duration)
        {
            await Task.WhenAll(new[] {
                uiElement.ScaleTo(1.5, duration, Easing.CubicIn),
                            uiElement.FadeTo(1, duration / 2, Easing.CubicInOut).ContinueWith(_ => {
                                // ContinueWith may run off the UI thread, so the scale-down is
                                // posted to the main thread before it touches the view.
                                Device.BeginInvokeOnMainThread(()=>{
                                    uiElement.ScaleTo(1, duration, Easing.CubicOut);
                                });
                })
               });
        }

        /// <summary>
        /// Only opacity is reset; scale is left as the last animation set it, and the next, point
        /// and skip images are never hidden here.
        /// </summary>
        private void ResetAnimation()
        {
            ImageIcon.Opacity = 0;
            HeaderLabel.Opacity = 0;
            DescriptionLabel.Opacity = 0;
        }

        #endregion

    }
}
