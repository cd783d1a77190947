namespace Draderex
{
    /// <summary>
    /// Destination of a switch button, as the numeric code kept in SwitchBll's strButtonDestination.
    /// </summary>
    public enum ButtonDestination
    {
        WholeNetwork,
        WholeDevice,
        Group
    }
}
