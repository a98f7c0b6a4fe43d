using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Plugin.InAppBilling;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.XamarinForms.Services
{
    /// <summary>
    /// Wraps CrossInAppBilling. Each call connects if needed and disconnects in finally, so
    /// _isConnected is reset to false after every call except the pending-purchase return in
    /// HasLicense.
    /// </summary>
    public class LicenseService : ILicenseService
    {
        private IMessageBoxService _messageBoxService;
        private IDispatcherService _dispatcherService;
        private ILoggingService _loggingService;
        private readonly IAnalyticsService _analyticsService;
        private List<InAppBillingPurchase> _purchases;
        private ITeacherStudioSettingsService _settingsService;
        private bool _isConnected;

        public LicenseService(IMessageBoxService messageBoxService, ILoggingService loggingService, ITeacherStudioSettingsService settingsService, IAnalyticsService analyticsService)
        {
            _messageBoxService = messageBoxService;
            _loggingService = loggingService;
            _settingsService = settingsService;
            _analyticsService = analyticsService;
        }

        protected IMessageBoxService MessageBoxService
        {
            get { return _messageBoxService; }
        }

        protected ITeacherStudioSettingsService SettingsService
        {
            get { return _settingsService; }
        }

        protected virtual async Task HandlePendingPurchases()
        {
            
        }

        /// <summary>
        /// Returns true only for an owned purchase of this exact product id, or on the pending
        /// path. Billing exceptions are shown to the user and swallowed, and the method then
        /// returns false.
        /// </summary>
        public async Task<bool> HasLicense(string feature)
        {
            _analyticsService.TrackEvent("HasLicense - Feature: " + feature);

            // Only the pending-purchase return clears this, leaving the billing connection open
            // for HandlePendingPurchases; every other exit disconnects.
            bool stopConnection = true;
            var billing = CrossInAppBilling.Current;
            try
            {
                // A failed connect also goes through finally, which disconnects and resets the
                // flag.
                if (!_isConnected)
                    _isConnected = await billing.ConnectAsync();

                _analyticsService.TrackEvent($"{nameof(HasLicense)} - Connected: {_isConnected}");
                if (!_isConnected)
                    return false;

                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

                _analyticsService.TrackEvent("HasLicense - Purchased: " + string.Join(",", purchases.Select(p => p.ProductId)));
                _analyticsService.TrackEvent("HasLicense - Status: " + string.Join(",", purchases.Select(p => p.State)));

                if (_purchases?.Any(p => p.State == PurchaseState.PaymentPending) == true)
                {
                    await _messageBoxService.ShowAsync(Resources.PuchasePendingMessage, Resources.PuchasePendingTitle);
                    await HandlePendingPurchases();
                    // Keeps the connection open for HandlePendingPurchases; the next call sees
                    // _isConnected true and skips ConnectAsync.
                    stopConnection = false;
                    return true;
                }

                // Only Purchased or Restored count as owned; pending or any other state falls
                // through to false.
                if (purchases != null && purchases.Any(p => p.ProductId == feature && (p.State == PurchaseState.Purchased || p.State == PurchaseState.Restored)))
                {
                    _analyticsService.TrackEvent($"{nameof(HasLicense)} - Return: {true}");
                    return true;
                }

                _analyticsService.TrackEvent($"{nameof(HasLicense)} - Return: {false}");
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                await HandleInAppBillingPurchaseException(purchaseEx);
            }
            catch (Exception ex)
            {
                await _messageBoxService.ShowAsync(ex.Message, "Purchase-Connect-Error");
            }
            finally
            {
                if (stopConnection)
                {
                    await billing.DisconnectAsync();
                    _isConnected = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Only these four errors produce a message; any other PurchaseError shows nothing.
        /// </summary>
        private async Task HandleInAppBillingPurchaseException(InAppBillingPurchaseException purchaseEx)
        {
            string message = string.Empty;
            switch(purchaseEx.PurchaseError)
            {
                case PurchaseError.AppStoreUnavailable:
                    message = "Currently the app store seems to be unavailable. Try again later.";
                    break;
                case PurchaseError.BillingUnavailable:
                    message = "Billing seems to be unavailable, please try again later.";
                    break;
                case PurchaseError.PaymentInvalid:
                    message = "Payment seems to be invalid, please try again.";
                    break;
                case PurchaseError.PaymentNotAllowed:
                    message = "Payment does not seem to be enabled/allowed, please try again.";
                    break;
            }

            if(!string.IsNullOrEmpty(message))
                await _messageBoxService.ShowAsync(message, "Purchase-Error");
        }

        /// <summary>
        /// Unlike HasLicense, this always disconnects in finally, whatever the result.
        /// </summary>
        public async Task<LicenseResponse> RequestProductPurchaseAsync(string feature)
        { 
            var billing = CrossInAppBilling.Current;
            try
            {
                if (!_isConnected)
                    _isConnected = await billing.ConnectAsync();

                if (!_isConnected)
                    return LicenseResponse.None;

                // try to purchase item
                var purchase = await billing.PurchaseAsync(feature, ItemType.InAppPurchase);

                // possibility that a null came through.
                if (purchase == null)
                    return LicenseResponse.None;

                // If the state is purchased, then finalize the transaction
                if(purchase.State == PurchaseState.Purchased)
                {
                    // Success needs the finalize result to list this transaction id with a true
                    // flag; otherwise the method falls through to None.
                    var succeeded = await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.TransactionIdentifier);
                    if (succeeded.Any(x => x.Item1 == purchase.TransactionIdentifier && x.Item2))
                        return LicenseResponse.Success;
                }
                else if(purchase.State == PurchaseState.PaymentPending)
                {
                    // Pending is returned without finalizing the transaction.
                    return LicenseResponse.Pending;
                }

                // Couldn't add the license as something went wrong
                return LicenseResponse.None;
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                await HandleInAppBillingPurchaseException(purchaseEx);
                return LicenseResponse.None;
            }
            catch (Exception ex)
            {
                await _messageBoxService.ShowAsync(ex.Message, "Purchase-Connect-Error");
                return LicenseResponse.None;
            }
            finally
            {
                await billing.DisconnectAsync();
                _isConnected = false;
            }
        }
    }
}
