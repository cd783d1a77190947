// Stand-in for Java.Lang.Throwable / Error / NoSuchMethodError (Mono.Android): Java exceptions as .NET exceptions.
namespace Java.Lang
{
    /// <summary>
    /// Unlike Mono.Android's Throwable, this stub does not implement IJavaObject.
    /// </summary>
    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }
    }

    public class Error : Throwable
    {
        public Error()
        {
        }

        public Error(string message) : base(message)
        {
        }
    }

    public class NoSuchMethodError : Error
    {
        public NoSuchMethodError()
        {
        }

        public NoSuchMethodError(string message) : base(message)
        {
        }
    }
}
