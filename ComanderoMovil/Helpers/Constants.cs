namespace ComanderoMovil.Helpers
{
    /// <summary>
    /// TextResource.GetURL codes of the back-office calls that HomeViewModel makes.
    /// </summary>
    public enum URLMethods
    {
        GetOpenOrders = 12,
        GetOrderDetailFilteredByItemsPromotion = 13,
        GetOrderTerminal = 16,
        GetEditOrder = 17,
        CheckReceiptIsUsed = 20,
        CheckPermisionForCreateOrderToGo = 22,
        CheckPermisionForCreateOrder = 23,
        CheckOrderHasSale = 28,
        SendOrderPayment = 29,
        CloseOrder = 30
    }

    /// <summary>
    /// TextResource.GetURL codes used to send an order.
    /// </summary>
    public enum TypeMethod
    {
        PostRestaurantOrder = 1,
        PutRestaurantOrder = 15
    }

    /// <summary>
    /// The following alert kinds are AlertHelper.AlertType codes under other names.
    /// </summary>
    public enum ModalType
    {
        Error = 3, Popup = 5
    }

    public enum TypeAlert
    {
        Warning = 2, Error = 3
    }

    public static class AlertType
    {
        public const int ERROR = 3;
    }

    public static class TypeMessage
    {
        public const int Warning = 2;
    }

    public static class ResultType
    {
        public const int Information = 5;
    }

    /// <summary>
    /// ExceptionModel.View code of the screen that logs an error.
    /// </summary>
    public enum TypeView
    {
        Table = 5
    }

    /// <summary>
    /// Status a new order is sent with.
    /// </summary>
    public enum TypeOrderStatus
    {
        Closed = 1
    }
}
