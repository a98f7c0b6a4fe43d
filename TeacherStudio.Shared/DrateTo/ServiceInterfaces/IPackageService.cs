namespace DrateTo.ServiceInterfaces;

public interface IPackageService
{
    /// <summary>
    /// The app's id in the platform's store.
    /// </summary>
    string FamilyName { get; }
}
