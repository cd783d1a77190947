// Stand-in for Android.Runtime.Extensions (Mono.Android): JavaCast<T>, the checked cast between Java-side interfaces.
using System;

namespace Android.Runtime
{
    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
            {
                return null;
            }

            // Checks only the managed type; Mono.Android checks the Java object.
            if (instance is TResult result)
            {
                return result;
            }

            throw new InvalidCastException($"{instance.GetType().FullName} cannot be cast to {typeof(TResult).FullName}.");
        }
    }
}
