namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Keeps texts and objects under a key until they are invalidated; entries do not expire.
/// </summary>
public interface ICachingService
{
    /// <summary>
    /// Null (default) when nothing is kept under the key.
    /// </summary>
    Task<T> GetObject<T>(string key);
    Task InsertObject<T>(string key, T value);

    /// <summary>
    /// Null when nothing is kept under the key.
    /// </summary>
    Task<string> GetText(string key);
    Task InsertText(string key, string text);

    /// <summary>
    /// A text kept as the file named key in the cache's subfolder, so other code can open it by path.
    /// </summary>
    Task<string> GetText(string folder, string key);
    Task InsertText(string folder, string key, string text);
    Task Invalidate(string key);
    Task InvalidateAllStartingWith(string keyPrefix);

    /// <summary>
    /// The bytes the cache takes.
    /// </summary>
    Task<long> GetSize();
    Task Clear();
}
