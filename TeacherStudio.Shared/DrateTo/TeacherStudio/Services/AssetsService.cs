using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// The data files are copied beside the program, so "Data/db_1" is read from there.
/// </summary>
public class AssetsService : IAssetsService
{
    public Task<string[]> ReadLinesFromFileAsync(string path)
    {
        return File.ReadAllLinesAsync(Path.Combine(AppContext.BaseDirectory, path));
    }

    public Task<string> ReadTextFromFileAsync(string path)
    {
        return File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, path));
    }
}
