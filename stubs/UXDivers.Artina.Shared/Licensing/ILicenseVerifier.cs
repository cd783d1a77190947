// Stand-in for the Grial UI kit: Licensing.ILicenseVerifier, looked up through DependencyService; no implementation is registered.
namespace UXDivers.Artina.Shared.Licensing
{
    public interface ILicenseVerifier
    {
        bool IsInsidePreviewer();
    }
}
