namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Moves between pages; its members come with the pages (the backup service only takes it).
/// </summary>
public interface INavigationService
{
}
