namespace Draderex
{
    /// <summary>
    /// CLASSE per la compressione testi
    /// </summary>
    public class CustomCompression
    {
        /// <summary>
        /// All work is done by the injected implementation; this class only forwards to it.
        /// </summary>
        private ICustomCompression _comp;

        /// <summary>
        /// COSTRUTTORE
        /// </summary>
        public CustomCompression(ICustomCompression comp)
        {
            // comp is not checked for null, and every method dereferences it.
            _comp = comp;
        }

        /// <summary>
        /// Comprime stringa passata come parametro.
        /// &lt;paremeter name="text"/>
        /// </summary>
        public string Zip(string text)
        {
            return _comp.CompressString(text);
        }

        /// <summary>
        /// Comprime stringa passata come parametro.
        /// &lt;paremeter name="text"/>
        /// </summary>
        public string Zip2(byte[] buffer)
        {
            // Takes raw bytes and returns the compressed result as a string.
            return _comp.CompressString2(buffer);
        }
        /// <summary>
        /// Decomprime stringa passata come parametro.
        /// &lt;paremeter name="text"/>
        /// </summary>
        public string Unzip(string compressedText)
        {
            return _comp.DecompressString(compressedText);
        }

        /// <summary>
        /// Decomprime stringa passata come parametro.
        /// &lt;paremeter name="text"/>
        /// </summary>
        public byte[] Unzip2(string compressedText)
        {
            // Returns bytes rather than a string.
            return _comp.DecompressString2(compressedText);
        }
    }
}
