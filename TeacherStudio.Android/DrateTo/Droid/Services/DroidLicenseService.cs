using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.BillingClient.Api;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels.Messages;
using Microsoft.Maui.ApplicationModel;

namespace DrateTo.Droid.Services;

/// <summary>
/// Checks and buys in-app products through Play Billing. Listener classes reach the services and
/// completion sources through static fields, so the newest instance's services are the ones used.
/// </summary>
public class DroidLicenseService : ILicenseService
{
    private static IDispatcherService _dispatcherService;
    private static IMessageBoxService? _messageBoxService;
    private readonly ILoggingService? _loggingService;
    private readonly IAnalyticsService? _analyticsService;
    private static ITeacherStudioSettingsService? _settingsService;
    private bool _purchaseUpdateIsRegistered;
    private static bool _isConnected;
    private static TaskCompletionSource<BillingResponseCode> _connectionTaskCompletionSource = new TaskCompletionSource<BillingResponseCode>();
    private static TaskCompletionSource<bool> _acknowledgePurchaseTaskCompletionSource = new TaskCompletionSource<bool>();
    private static BillingClient? _billingClient;

    public DroidLicenseService(IMessageBoxService? messageBoxService, ILoggingService? loggingService, ITeacherStudioSettingsService? settingsService, IAnalyticsService? analyticsService, IDispatcherService? dispatcherService)
    {
        _dispatcherService = dispatcherService;
        _messageBoxService = messageBoxService;
        _loggingService = loggingService;
        _settingsService = settingsService;
        _analyticsService = analyticsService;
    }

    /// <summary>
    /// Builds a fresh client and waits until the connection listener completes the source; returns
    /// false after showing a message when setup is not Ok.
    /// </summary>
    private async Task<bool> ConnectToBilling()
    {
        if (!_isConnected)
        {
            // A new source per attempt, because a completed TaskCompletionSource cannot be set
            // again.
            _connectionTaskCompletionSource = new TaskCompletionSource<BillingResponseCode>();
            // Pending purchases must be enabled, or the builder refuses to create the client.
            _billingClient = BillingClient.NewBuilder(Platform.CurrentActivity).EnablePendingPurchases().SetListener(new PurchaseUpdateListener()).Build();
            _billingClient.StartConnection(new BillingConnectionListener());
            var result = await _connectionTaskCompletionSource.Task;

            if (result != BillingResponseCode.Ok)
            {
                await HandleConnectionProblems(result);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True only when an in-app purchase for the feature is in the Purchased state; null or unknown
    /// features return false.
    /// </summary>
    public async Task<bool> HasLicense(string? feature)
    {
        _analyticsService.TrackEvent("HasLicense - Feature: " + feature);
        // Left true except for pending purchases, where the connection stays open so later updates
        // still arrive.
        var disconnectWhenDone = true;
        
        if (!await ConnectToBilling())
        {
            return false;
        }

        try
        {
            _analyticsService.TrackEvent(nameof(HasLicense) + $" - Connected: {_isConnected}");

            // The connection may drop between setup and this point; the disconnect listener clears
            // the flag.
            if (!_isConnected)
            {
                return false;
            }

            var queryPurchasesBuilder = QueryPurchasesParams.NewBuilder();
            queryPurchasesBuilder.SetProductType(BillingClient.ProductType.InApp);
            var queryPurchasesParams = queryPurchasesBuilder.Build();
            var queryPurchases = await _billingClient!.QueryPurchasesAsync(queryPurchasesParams);
            
            if ((BillingResponseCode) queryPurchases.Result.ResponseCode != BillingResponseCode.Ok)
            {
                await HandleConnectionProblems((BillingResponseCode) queryPurchases.Result.ResponseCode);

                return false;
            }

            var purchases = queryPurchases.Purchases
                .Where(p => p.Products.Any(c => c == feature)).ToList();

            if (purchases.Count == 0)
            {
                // No Purchase records were returned for the feature
                return false;
            }

            // Pending is checked before Purchased, so a mix of pending and bought records returns
            // false.
            if (purchases.Any(p => p.PurchaseState == PurchaseState.Pending))
            {
                await _messageBoxService.ShowAsync(Resources.PuchasePendingMessage, Resources.PuchasePendingTitle);
                disconnectWhenDone = false;
                return false;
            }

            if (purchases.Any(p => p.PurchaseState == PurchaseState.Purchased))
            {
                return true;
            }

            return false;
        }
        catch (Exception exception)
        {
            await _messageBoxService.ShowAsync(exception.Message, "Generic Licensing Error");
            return false;
        }
        finally
        {
            // Clearing the client and flag makes the next call reconnect from scratch.
            if (disconnectWhenDone)
            {
                _billingClient!.EndConnection();
                _billingClient = null;
                _isConnected = false;
            }
        }
    }

    /// <summary>
    /// Shows one message per response code; BillingUnavailable deliberately shows nothing.
    /// </summary>
    private async Task HandleConnectionProblems(BillingResponseCode billingResponseCode)
    {
        switch (billingResponseCode)
        {
            case BillingResponseCode.FeatureNotSupported:
                await _messageBoxService.ShowAsync("In-app billing is not supported on this device.", "Billing Error");
                break;
            case BillingResponseCode.ServiceUnavailable:
                await _messageBoxService.ShowAsync("The billing service is currently unavailable. Please try again later.", "Billing Error");
                break;
            case BillingResponseCode.BillingUnavailable:
                break;
            case BillingResponseCode.UserCancelled:
                await _messageBoxService.ShowAsync("The user cancelled the purchase.", "Billing Error");
                break;
            case BillingResponseCode.Error:
                await _messageBoxService.ShowAsync("An error occurred while processing the purchase.", "Billing Error");
                break;
            case BillingResponseCode.ServiceDisconnected:
                await _messageBoxService.ShowAsync("The billing service disconnected. Please try again later.", "Billing Error");
                break;
            case BillingResponseCode.ItemAlreadyOwned:
                await _messageBoxService.ShowAsync("The item has been purchased already.", "Billing Error");
                break;
            case BillingResponseCode.ItemNotOwned:
                await _messageBoxService.ShowAsync("Trying to consume/acknowledge an item not owned.", "Billing Error");
                break;
            default:
                await _messageBoxService.ShowAsync("An unknown error occurred.", "Billing Error");
                break;
        }
    }

    /// <summary>
    /// Starts the purchase flow and waits until the acknowledgement or a failed update completes
    /// the result.
    /// </summary>
    public async Task<LicenseResponse> RequestProductPurchaseAsync(string? feature)
    {
        var disconnectWhenDone = true;

        try
        {
            if (!await ConnectToBilling())
            {
                return LicenseResponse.Failed;
            }

            var products = new List<QueryProductDetailsParams.Product> { QueryProductDetailsParams.Product.NewBuilder()
                .SetProductId(feature)
                .SetProductType(BillingClient.ProductType.InApp)
                .Build() };

            var queryProductDetailsParams = QueryProductDetailsParams.NewBuilder()
                .SetProductList(products)
                .Build();
            var productDetailsResult = await _billingClient!.QueryProductDetailsAsync(queryProductDetailsParams);
            
            var billingResult = productDetailsResult.Result;

            if (billingResult.ResponseCode != BillingResponseCode.Ok)
            {
                await HandleConnectionProblems((BillingResponseCode) productDetailsResult.Result.ResponseCode);
                return LicenseResponse.Failed;
            }
            // Checking that the correct product was returned
            var productDetailsList = productDetailsResult.ProductDetails;

            // SingleOrDefault throws when two details share the ID; the catch below turns that
            // into a failed response.
            var productDetail = productDetailsList.SingleOrDefault(p => p.ProductId == feature);
            
            if (productDetail == null)
            {
                await _messageBoxService.ShowAsync("Product not found: \"" + feature + "\"", "Billing Error");
                return LicenseResponse.Failed;
            }

            var productDetailsParams = BillingFlowParams.ProductDetailsParams.NewBuilder()
                .SetProductDetails(productDetail)
                .Build();

            var billingFlowParams = BillingFlowParams.NewBuilder()
                .SetProductDetailsParamsList(new List<BillingFlowParams.ProductDetailsParams> { productDetailsParams })
                .Build();
            // Replaced before launching, so callbacks from this flow complete this call rather
            // than an older one.
            _acknowledgePurchaseTaskCompletionSource = new TaskCompletionSource<bool>();
            var activity = Platform.CurrentActivity;
            billingResult = _billingClient.LaunchBillingFlow(activity, billingFlowParams);

            if (billingResult.ResponseCode != BillingResponseCode.Ok)
            {
                await HandleConnectionProblems((BillingResponseCode) billingResult.ResponseCode);
                return LicenseResponse.Failed;
            }

            // The flow only starts the purchase; this await lasts until the listener acknowledges
            // or a failed update arrives, and never finishes if neither happens.
            if (await _acknowledgePurchaseTaskCompletionSource.Task)
            {
                return LicenseResponse.Purchased;
            }

            return LicenseResponse.Failed;
        }
        catch (Exception exception)
        {
            await _messageBoxService.ShowAsync(exception.Message, "Purchase-Connect-Error");
            return LicenseResponse.Failed;
        }
        finally
        {
            if (disconnectWhenDone)
            {
                // The client is kept, not nulled, unlike in HasLicense; the flag reset still
                // forces a reconnect next time.
                _billingClient!.EndConnection();
                _isConnected = false;
            }
        }
    }

    #region License Helpers

    /// <summary>
    /// Called after acknowledgement; on success it stores the licence and the check time before
    /// completing the purchase task.
    /// </summary>
    internal class AcknowledgePurchaseResponseListener : Java.Lang.Object, IAcknowledgePurchaseResponseListener
    {
        public void OnAcknowledgePurchaseResponse(BillingResult billingResult)
        {
            if (billingResult.ResponseCode == BillingResponseCode.Ok)
            {
                _settingsService!.LicenseUnlimitedCoursesActive = true;
                _settingsService!.LastLicenseCheck = DateTime.Now;
                // SetResult throws if the source was already completed, for example by a second
                // acknowledgement.
                _acknowledgePurchaseTaskCompletionSource.SetResult(true);
                WeakReferenceMessenger.Default.Send(new LicenseCheckMessage(true));
                return;
            }
            _acknowledgePurchaseTaskCompletionSource.SetResult(false);
            WeakReferenceMessenger.Default.Send(new LicenseCheckMessage(false));
        }
    }

    private class BillingConnectionListener : Java.Lang.Object, IBillingClientStateListener
    {
        /// <summary>
        /// Both branches complete the source with the code; only Ok marks the client connected.
        /// </summary>
        public void OnBillingSetupFinished(BillingResult result)
        {
            if (result.ResponseCode == BillingResponseCode.Ok)
            {
                _isConnected = true;
                _connectionTaskCompletionSource.SetResult(result.ResponseCode);
            }
            else
            {
                _connectionTaskCompletionSource.SetResult(result.ResponseCode);
            }
        }

        public void OnBillingServiceDisconnected()
        {
            _isConnected = false;
            // TrySetResult, because a disconnect may come after setup already completed the
            // source.
            _connectionTaskCompletionSource.TrySetResult(BillingResponseCode.ServiceDisconnected);
        }
    }

    /// <summary>
    /// Receives purchase results from the store for every product launched through the current
    /// client.
    /// </summary>
    private class PurchaseUpdateListener : Java.Lang.Object, IPurchasesUpdatedListener
    {
        public void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases)
        {
            if (result.ResponseCode == BillingResponseCode.Ok)
            {
                if (purchases != null)
                {
                    foreach (var purchase in purchases)
                    {
                        // Only this product ID is saved and acknowledged; other purchases are left
                        // unacknowledged.
                        if (purchase.Products.Contains("full_unlimited_license"))
                        {
                            _settingsService!.DroidToken = purchase.PurchaseToken;
                            var acknowledgePurchaseParams = AcknowledgePurchaseParams.NewBuilder()
                                .SetPurchaseToken(purchase.PurchaseToken)
                                .Build();
                            _billingClient.AcknowledgePurchase(acknowledgePurchaseParams,
                                new AcknowledgePurchaseResponseListener());
                        }
                    }

                    // An Unspecified state shows a message on the dispatcher, since this callback
                    // may not run on the UI thread.
                    if (purchases.Any(purchase => purchase.PurchaseState == PurchaseState.Unspecified))
                    {
                        _dispatcherService.BeginInvoke(async () => await _messageBoxService.ShowAsync(Resources.PurchaseNotPossible, Resources.PurchaseNotPossibleTitle), true);
                    }
                }
            }
            else
            {
                // Every non-Ok result, user cancellation included, ends the waiting purchase as
                // failed.
                _acknowledgePurchaseTaskCompletionSource.TrySetResult(false);
            }
        }
    }

    #endregion
}
