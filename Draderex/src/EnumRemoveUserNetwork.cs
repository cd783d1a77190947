namespace Draderex
{
    /// <summary>
    /// Result (event Data, as int) of GlobalSettings.RemoveNetworkforUser and SharingNetworkforUser.
    /// </summary>
    public enum EnumRemoveUserNetwork
    {
        OperationComplete = 0,
        OperationFailed = -1
    }
}
