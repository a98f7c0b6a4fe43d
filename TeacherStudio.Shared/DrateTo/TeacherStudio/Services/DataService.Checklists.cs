using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

public partial class DataService : IDataService
{
    /// <summary>
    /// Every checklist and to-do list.
    /// </summary>
    public List<Checklist> GetChecklists() => _checklists.ToList();
}
