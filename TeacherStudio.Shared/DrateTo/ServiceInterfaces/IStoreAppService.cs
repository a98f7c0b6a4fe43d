namespace DrateTo.ServiceInterfaces;

public interface IStoreAppService
{
    /// <summary>
    /// Opens the app's page in the platform's store for a review.
    /// </summary>
    Task LaunchReviewPage();
}
