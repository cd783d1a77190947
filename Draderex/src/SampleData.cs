using System.Collections.Generic;

namespace Draderex
{
    /// <summary>
    /// Images of the menu categories and the sample lists the article view models read.
    /// </summary>
    public static class SampleData
    {
        public static List<string> DashboardImagesList = new List<string>
        {
            "dashboard_0.png", "dashboard_1.png", "dashboard_2.png", "dashboard_3.png", "dashboard_4.png", "dashboard_5.png"
        };

        public static List<Post> Posts = new List<Post>();

        public static List<Message> Comments = new List<Message>();
    }
}
