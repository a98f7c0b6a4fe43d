namespace DrateTo.ServiceInterfaces;

public interface IMapService
{
    /// <summary>
    /// Shows the address in the platform's maps app.
    /// </summary>
    Task Search(string location);
}
