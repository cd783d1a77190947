namespace Draderex
{
    /// <summary>
    /// Function of a switch button, as the numeric code kept in SwitchBll's strButtonFunction.
    /// </summary>
    public enum ButtonFunction
    {
        Disabled,
        OnOffToggle,
        MultiClick,
        OnOffDimm
    }
}
