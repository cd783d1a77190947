using System.Collections.Generic;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Plain data item for one row of the scene list. It has no behaviour of its own.
    /// </summary>
    public class SampleDynamicScene
    {
        
        // This lists contains dynamicScene Items , This items will be used to display Scene List

        public string Id { get; set; }
        public Xamarin.Forms.Color BackgroundColor { get; set; }
        public string Name { get; set; }
        public bool DeleteEnabled { get; set; }


    }
}
