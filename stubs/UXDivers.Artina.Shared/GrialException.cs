// Stand-in for the Grial UI kit: GrialException, the error the kit's parts throw.
using System;

namespace UXDivers.Artina.Shared
{
    public class GrialException : Exception
    {
        public GrialException(string message)
            : base(message)
        {
        }
    }
}
