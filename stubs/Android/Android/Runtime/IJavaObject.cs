// Stand-in for Android.Runtime.IJavaObject (Mono.Android): marks objects that live on the Java side.
namespace Android.Runtime
{
    public interface IJavaObject
    {
    }
}
