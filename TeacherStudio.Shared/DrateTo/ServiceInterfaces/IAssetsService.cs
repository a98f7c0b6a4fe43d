namespace DrateTo.ServiceInterfaces;

/// <summary>
/// The data files shipped with the app, named by their relative path such as "Data/db_1".
/// A missing file throws an IOException.
/// </summary>
public interface IAssetsService
{
    Task<string[]> ReadLinesFromFileAsync(string path);
    Task<string> ReadTextFromFileAsync(string path);
}
