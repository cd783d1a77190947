namespace Draderex
{
    /// <summary>
    /// A post of the template's sample data (SampleData.Posts); no field of it is read.
    /// </summary>
    public class Post
    {
    }
}
