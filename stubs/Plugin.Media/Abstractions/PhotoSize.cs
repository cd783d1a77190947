// Stand-in for Plugin.Media: the photo size the app asks for (only the value it uses).
namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Large,
    }
}
