/*
 * Holds one message for display: its sender, title, body, attachment flag, thread count, time and
 * star and read flags. The constructor sets them all, and every property stays writable
 * afterwards.
 */
namespace Draderex
{
    public class Message
    {
        public User From { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }

        public bool HasAttachment { get; set; }
        public uint ThreadCount { get; set; }
        /// <summary>
        /// The time is kept as display text, so nothing here parses, compares or orders it.
        /// </summary>
        public string When { get; set; }

        public bool IsStared { get; set; }
        public bool IsRead { get; set; }

        public Message(User from, uint threadCount, bool hasAttachment, string when, string title, string body, bool isStared, bool isRead)
        {
            this.From = from;
            this.ThreadCount = threadCount;
            this.HasAttachment = hasAttachment;
            this.When = when;
            this.Title = title;
            this.Body = body;

            this.IsStared = isStared;
            this.IsRead = isRead;
        }
    }
}
