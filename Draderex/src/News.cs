using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// One news article of a subscribed channel: the preview fields shown in the list and the
    /// body, downloaded on demand (GlobalSettings.GetNewsDetail).
    /// </summary>
    public class News
    {
        public News()
        {
            IDNews = "";
            Section = "";
            When = "";
            Body = "";
            RequireUpdatebody = false;
            imagestream = new Image();
        }

        /// <summary>
        /// News id (a GUID)
        /// </summary>
        public string IDNews { get; set; }
        /// <summary>
        /// Channel name shown above the article
        /// </summary>
        public string Section { get; set; }
        /// <summary>
        /// Publication date as shown
        /// </summary>
        public string When { get; set; }
        /// <summary>
        /// HTML body; "" until downloaded
        /// </summary>
        public string Body { get; set; }
        /// <summary>
        /// The stored body is out of date and must be downloaded again
        /// </summary>
        public bool RequireUpdatebody { get; set; }
        /// <summary>
        /// Picture of the article
        /// </summary>
        public Image imagestream { get; set; }
    }
}
