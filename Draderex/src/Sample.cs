using System;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// One entry of the side menu: its caption, the page it opens and whether that page is shown
    /// modally (the pages opened modally close themselves with PopModalAsync).
    /// </summary>
    public class Sample
    {
        public Sample(string name, Type pageType, string backgroundImage, string icon, bool isModal, bool isNew, bool isSelected, Action<INavigation> customNavigation, bool isHidden)
        {
            Name = name;
            PageType = pageType;
            BackgroundImage = backgroundImage;
            Icon = icon;
            IsModal = isModal;
            IsNew = isNew;
            CustomNavigation = customNavigation;
        }

        public string Name { get; set; }
        public Type PageType { get; set; }
        public string BackgroundImage { get; set; }
        public string Icon { get; set; }
        public bool IsModal { get; set; }
        /// <summary>
        /// A device entry: true while the device is at its factory identity.
        /// </summary>
        public bool IsNew { get; set; }
        /// <summary>
        /// A device entry: how far its reset has gone (3 = done).
        /// </summary>
        public int StateCmdSent { get; set; }
        public Action<INavigation> CustomNavigation { get; set; }
    }
}
