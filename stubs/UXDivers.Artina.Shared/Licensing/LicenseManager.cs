// Stand-in for the Grial UI kit: Licensing.LicenseManager; the kit is never licensed here, so the check always fails.
namespace UXDivers.Artina.Shared.Licensing
{
    public static class LicenseManager
    {
        /// <summary>
        /// Always throws: no licence is held or accepted here, and nothing makes this pass.
        /// </summary>
        public static void VerifyUIKitInitialized()
        {
            throw new GrialException("Grial UI kit is not licensed: this is a stand-in for the kit, which is not served here.");
        }
    }
}
