using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// A news channel the user can subscribe to. Default channels are always subscribed.
    /// </summary>
    public class NewsChannel
    {
        public NewsChannel()
        {
            IDChannel = "";
            Name = "";
            Icon = "";
            IsSubscribed = false;
            isdefault = false;
            ischanged = false;
        }

        public string IDChannel { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Image file of the channel
        /// </summary>
        public string Icon { get; set; }
        public bool IsSubscribed { get; set; }
        public bool isdefault { get; set; }
        /// <summary>
        /// The subscription was toggled and not yet sent to the server
        /// </summary>
        public bool ischanged { get; set; }

        /// <summary>
        /// Green when subscribed, grey otherwise
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                if (IsSubscribed)
                    return Color.FromHex("#2AB200");
                else
                    return Color.LightGray;
            }
        }
    }
}
