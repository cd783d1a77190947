/*
 * Keeps the current user's news channel list and downloaded article bodies on the device. Channels
 * go to a JSON file named after App.CurrentUser.Name, as an array of objects whose keys
 * SaveListChannels writes and LoadListChannels reads back. Article bodies are compressed with
 * App.Compression and kept in one file per news id. LoadCompressionBodyOfNews also registers the
 * article in newsWaitingBody, so that the GetNewsDetail reply handled in Settings_EndOperation can
 * fill and store its body. Each method swallows its exceptions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Draderex
{
    public partial class GlobalSettings
    {
        static string ChannelListFileName(string username)
        {
            return "channels_" + FileKey(username) + ".json";
        }

        static string NewsBodyFileName(string idNews)
        {
            return "news_" + FileKey(idNews) + ".txt";
        }

        /// <summary>
        /// Fills App.Channels with the current user's stored channels (an empty list if none).
        /// </summary>
        public void LoadListChannels()
        {
            // The list is cleared first, so an empty read or a failed parse never leaves the
            // previous list in place. An exception part way through keeps the channels added
            // before it.
            App.Channels = new List<NewsChannel>();
            try
            {
                string text = ReadFile(ChannelListFileName(App.CurrentUser.Name));
                if (text == "")
                    return;
                foreach (JObject item in JArray.Parse(text))
                {
                    NewsChannel channel = new NewsChannel();
                    channel.IDChannel = (string)item["IDChannel"];
                    channel.Name = (string)item["Name"];
                    channel.Icon = (string)item["Icon"];
                    channel.IsSubscribed = (bool)item["IsSubscribed"];
                    channel.isdefault = (bool)item["isdefault"];
                    channel.ischanged = (bool)item["ischanged"];
                    App.Channels.Add(channel);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores App.Channels for the current user.
        /// </summary>
        public void SaveListChannels()
        {
            try
            {
                JArray channels = new JArray();
                foreach (NewsChannel channel in App.Channels)
                {
                    channels.Add(new JObject
                    {
                        ["IDChannel"] = channel.IDChannel,
                        ["Name"] = channel.Name,
                        ["Icon"] = channel.Icon,
                        ["IsSubscribed"] = channel.IsSubscribed,
                        ["isdefault"] = channel.isdefault,
                        ["ischanged"] = channel.ischanged
                    });
                }
                // The keys, including lower-case isdefault and ischanged, must match the ones
                // LoadListChannels casts back. A failed save is dropped without notice.
                WriteFile(ChannelListFileName(App.CurrentUser.Name), channels.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The stored body of a news article ("" if not downloaded yet). The article is kept so
        /// that GetNewsDetail can fill its body.
        /// </summary>
        public string LoadCompressionBodyOfNews(News news)
        {
            try
            {
                Guid id;
                // The key matches e.IDRequest.ToString() in the GetNewsDetail reply. A Guid id in
                // any accepted form, e.g. upper case or in braces, is rewritten as lower-case
                // hyphenated text, and other ids are kept as they are. The article is registered
                // even when its body is already stored.
                newsWaitingBody[Guid.TryParse(news.IDNews, out id) ? id.ToString() : news.IDNews] = news;
                string text = ReadFile(NewsBodyFileName(news.IDNews));
                if (text == "")
                    return "";
                return App.Compression.Unzip(text);
            }
            catch (Exception)
            {
                return "";
            }
        }

        void SaveCompressionBodyOfNews(News news)
        {
            try
            {
                // A null body is stored as a compressed empty string.
                WriteFile(NewsBodyFileName(news.IDNews), App.Compression.Zip(news.Body ?? ""));
            }
            catch (Exception)
            {
            }
        }
    }
}
