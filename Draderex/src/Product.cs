/*
 * Holds a catalogue product's display data, with price, image and thumbnail height kept as text.
 */
namespace Draderex
{
    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }

        public string Image { get; set; }

        /// <summary>
        /// The getter returns a fixed name and the setter discards any value assigned.
        /// </summary>
        public string Manufacturer { get { return "UXDIVERS"; } set {; } }
        public string ThumbnailHeight { get; set; }
        public double RatingValue { get; set; }
        public double RatingMax { get; set; }
    }
}
