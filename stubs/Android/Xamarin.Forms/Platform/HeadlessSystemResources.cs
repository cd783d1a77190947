// Stand-in for Xamarin.Forms' Android ResourcesProvider: the system styles (Device.Styles keys) an Application looks up.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        ResourceDictionary _resources;

        public IResourceDictionary GetSystemResources()
        {
            if (_resources == null)
            {
                var resources = new ResourceDictionary();
                resources[Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Title);
                resources[Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Subtitle);
                resources[Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Body);
                resources[Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Caption);
                resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Default);
                resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small);
                _resources = resources;
            }

            return _resources;
        }

        /// <summary>
        /// These styles set only FontSize from named sizes, while the Android provider builds them
        /// from the theme's text appearances.
        /// </summary>
        static Style LabelStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }
}
