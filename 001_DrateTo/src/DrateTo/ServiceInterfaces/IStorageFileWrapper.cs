namespace DrateTo.ServiceInterfaces;

public interface IStorageFileWrapper
{
    Task<ulong> GetSizeAsync();
    Task<string> ReadTextAsync();
    Task WriteTextAsync(string text);
    Task DeleteAsync();
}
