// Stands in for Plugin.InAppBilling's CrossInAppBilling and IInAppBilling. There is no app store
// here: the billing connects, has no purchases, and no purchase goes through.
namespace Plugin.InAppBilling;

public static class CrossInAppBilling
{
    /// <summary>
    /// Only the tests (TeacherStudio.Tests) may put another billing here.
    /// </summary>
    public static IInAppBilling Current { get; internal set; } = new NoStoreInAppBilling();
}

public interface IInAppBilling
{
    Task<bool> ConnectAsync();
    Task DisconnectAsync();
    Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
    Task<InAppBillingPurchase?> PurchaseAsync(string productId, ItemType itemType);
    Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
}

class NoStoreInAppBilling : IInAppBilling
{
    public Task<bool> ConnectAsync() => Task.FromResult(true);

    public Task DisconnectAsync() => Task.CompletedTask;

    public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) => Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());

    /// <summary>
    /// Null: no purchase came through.
    /// </summary>
    public Task<InAppBillingPurchase?> PurchaseAsync(string productId, ItemType itemType) => Task.FromResult<InAppBillingPurchase?>(null);

    public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier) =>
        Task.FromResult(transactionIdentifier.Select(id => (id, false)));
}
