// Stand-in for the Grial UI kit's UXDivers.Effects: a marker only, so the namespace the app's XAML declares (xmlns:effects) exists.
namespace UXDivers.Effects
{
    /// <summary>Nothing of UXDivers.Effects is used by the app; this type only gives the namespace a member.</summary>
    public static class EffectsMarker
    {
    }
}
