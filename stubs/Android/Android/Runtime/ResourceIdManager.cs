// Stand-in for Android.Runtime.ResourceIdManager (Mono.Android): the resource ids are already final here, so there is nothing to update.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
