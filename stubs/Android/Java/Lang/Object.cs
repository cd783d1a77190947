// Stand-in for Java.Lang.Object (Mono.Android): the base of every Java-side object handed to C#.
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject
    {
    }
}
