namespace eBay.Common.eBay.API.Services.Base
{
    /// <summary>
    /// SOA operation names, sent as the X-EBAY-SOA-OPERATION-NAME header with ToString().
    /// </summary>
    public enum SoaOperation
    {
        findItemsAdvanced,
        activateUserOnDevice,
        deactivateUserOnDevice,
        getDeviceNotificationSubscriptions,
        setDeviceNotificationSubscriptions,
        removeFromWonList,
        removeFromDidntWinList
    }

    /// <summary>
    /// SOA service names, sent as the X-EBAY-SOA-SERVICE-NAME header with ToString().
    /// </summary>
    public enum SoaService
    {
        MyEbayApplicationService
    }
}
