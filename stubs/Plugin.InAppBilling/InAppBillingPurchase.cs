// Stands in for Plugin.InAppBilling's purchase, its item type and state, and its purchase error.
namespace Plugin.InAppBilling;

public class InAppBillingPurchase
{
    public string ProductId { get; set; } = "";
    public string TransactionIdentifier { get; set; } = "";
    public PurchaseState State { get; set; }
}

public enum ItemType
{
    InAppPurchase,
}

public enum PurchaseState
{
    Purchased,
    Restored,
    PaymentPending,
}

public enum PurchaseError
{
    AppStoreUnavailable,
    BillingUnavailable,
    PaymentInvalid,
    PaymentNotAllowed,
}

public class InAppBillingPurchaseException(PurchaseError error) : Exception(error.ToString())
{
    public PurchaseError PurchaseError { get; } = error;
}
