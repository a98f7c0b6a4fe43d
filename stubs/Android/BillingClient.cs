// Stands in for Google Play Billing (Xamarin.Android.Google.BillingClient, Android.BillingClient.Api).
// There is no Play Store here: the client connects, the store lists the product but there are no
// purchases, and no purchase goes through (the billing flow answers BillingUnavailable: unpaid).
using Android.Content;

namespace Android.BillingClient.Api;

public abstract class BillingClient : Java.Lang.Object
{
    public static Builder NewBuilder(Context? context) => new();

    public abstract void StartConnection(IBillingClientStateListener listener);
    public abstract void EndConnection();
    public abstract Task<QueryPurchasesResult> QueryPurchasesAsync(QueryPurchasesParams queryPurchasesParams);
    public abstract Task<QueryProductDetailsResult> QueryProductDetailsAsync(QueryProductDetailsParams queryProductDetailsParams);
    public abstract BillingResult LaunchBillingFlow(Android.App.Activity? activity, BillingFlowParams billingFlowParams);
    public abstract void AcknowledgePurchase(AcknowledgePurchaseParams acknowledgePurchaseParams, IAcknowledgePurchaseResponseListener listener);

    public class Builder
    {
        public Builder EnablePendingPurchases() => this;

        /// <summary>
        /// No purchase goes through, so the listener is never called.
        /// </summary>
        public Builder SetListener(IPurchasesUpdatedListener listener) => this;

        /// <summary>
        /// Builds even without a purchases listener, where the Play library throws.
        /// </summary>
        public BillingClient Build() => new NoStoreBillingClient();
    }

    public static class ProductType
    {
        public const string InApp = "inapp";
    }
}

class NoStoreBillingClient : BillingClient
{
    static BillingResult Result(BillingResponseCode code) => new() { ResponseCode = code };

    /// <summary>
    /// Answers Ok before returning, on the caller's thread; the Play library calls back later.
    /// </summary>
    public override void StartConnection(IBillingClientStateListener listener) => listener.OnBillingSetupFinished(Result(BillingResponseCode.Ok));

    public override void EndConnection()
    {
    }

    public override Task<QueryPurchasesResult> QueryPurchasesAsync(QueryPurchasesParams queryPurchasesParams) =>
        Task.FromResult(new QueryPurchasesResult { Result = Result(BillingResponseCode.Ok) });

    /// <summary>
    /// Every requested id comes back, with no price or offer, even ids the Play Store would leave
    /// out.
    /// </summary>
    public override Task<QueryProductDetailsResult> QueryProductDetailsAsync(QueryProductDetailsParams queryProductDetailsParams) =>
        Task.FromResult(new QueryProductDetailsResult
        {
            Result = Result(BillingResponseCode.Ok),
            ProductDetails = queryProductDetailsParams.Products.Select(p => new ProductDetails { ProductId = p.ProductId ?? "" }).ToList(),
        });

    public override BillingResult LaunchBillingFlow(Android.App.Activity? activity, BillingFlowParams billingFlowParams) => Result(BillingResponseCode.BillingUnavailable);

    /// <summary>
    /// Always ItemNotOwned, since no purchase exists here.
    /// </summary>
    public override void AcknowledgePurchase(AcknowledgePurchaseParams acknowledgePurchaseParams, IAcknowledgePurchaseResponseListener listener) =>
        listener.OnAcknowledgePurchaseResponse(Result(BillingResponseCode.ItemNotOwned));
}

public enum BillingResponseCode
{
    ServiceDisconnected = -1,
    Ok = 0,
    UserCancelled = 1,
    ServiceUnavailable = 2,
    BillingUnavailable = 3,
    Error = 6,
    ItemAlreadyOwned = 7,
    ItemNotOwned = 8,
    FeatureNotSupported = -2,
}

public class BillingResult
{
    public BillingResponseCode ResponseCode { get; init; }
}

public class QueryPurchasesResult
{
    public BillingResult Result { get; init; } = new();
    public IList<Purchase> Purchases { get; init; } = new List<Purchase>();
}

public class QueryProductDetailsResult
{
    public BillingResult Result { get; init; } = new();
    public IList<ProductDetails> ProductDetails { get; init; } = new List<ProductDetails>();
}

public class Purchase
{
    public IList<string> Products { get; init; } = new List<string>();
    public PurchaseState PurchaseState { get; init; }
    public string PurchaseToken { get; init; } = "";
}

public class ProductDetails
{
    public string ProductId { get; init; } = "";
}

public enum PurchaseState
{
    Unspecified = 0,
    Purchased = 1,
    Pending = 2,
}

public class QueryPurchasesParams
{
    public string ProductType { get; private set; } = "";

    public static Builder NewBuilder() => new();

    public class Builder
    {
        readonly QueryPurchasesParams _params = new();

        public Builder SetProductType(string productType)
        {
            _params.ProductType = productType;
            return this;
        }

        public QueryPurchasesParams Build() => _params;
    }
}

public class QueryProductDetailsParams
{
    public IList<Product> Products { get; private set; } = new List<Product>();

    public static Builder NewBuilder() => new();

    public class Builder
    {
        readonly QueryProductDetailsParams _params = new();

        public Builder SetProductList(IList<Product> products)
        {
            _params.Products = products;
            return this;
        }

        public QueryProductDetailsParams Build() => _params;
    }

    public class Product
    {
        public string? ProductId { get; private set; }
        public string? ProductType { get; private set; }

        public static Builder NewBuilder() => new();

        public class Builder
        {
            readonly Product _product = new();

            public Builder SetProductId(string? productId)
            {
                _product.ProductId = productId;
                return this;
            }

            public Builder SetProductType(string productType)
            {
                _product.ProductType = productType;
                return this;
            }

            public Product Build() => _product;
        }
    }
}

public class BillingFlowParams
{
    public IList<ProductDetailsParams> ProductDetailsParamsList { get; private set; } = new List<ProductDetailsParams>();

    public static Builder NewBuilder() => new();

    public class Builder
    {
        readonly BillingFlowParams _params = new();

        public Builder SetProductDetailsParamsList(IList<ProductDetailsParams> list)
        {
            _params.ProductDetailsParamsList = list;
            return this;
        }

        public BillingFlowParams Build() => _params;
    }

    public class ProductDetailsParams
    {
        public ProductDetails? ProductDetails { get; private set; }

        public static Builder NewBuilder() => new();

        public class Builder
        {
            readonly ProductDetailsParams _params = new();

            public Builder SetProductDetails(ProductDetails productDetails)
            {
                _params.ProductDetails = productDetails;
                return this;
            }

            public ProductDetailsParams Build() => _params;
        }
    }
}

public class AcknowledgePurchaseParams
{
    public string PurchaseToken { get; private set; } = "";

    public static Builder NewBuilder() => new();

    public class Builder
    {
        readonly AcknowledgePurchaseParams _params = new();

        public Builder SetPurchaseToken(string purchaseToken)
        {
            _params.PurchaseToken = purchaseToken;
            return this;
        }

        public AcknowledgePurchaseParams Build() => _params;
    }
}

public interface IBillingClientStateListener
{
    void OnBillingSetupFinished(BillingResult result);
    void OnBillingServiceDisconnected();
}

public interface IPurchasesUpdatedListener
{
    void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases);
}

public interface IAcknowledgePurchaseResponseListener
{
    void OnAcknowledgePurchaseResponse(BillingResult billingResult);
}
