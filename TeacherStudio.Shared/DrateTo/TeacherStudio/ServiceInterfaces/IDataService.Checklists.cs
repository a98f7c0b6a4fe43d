using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public partial interface IDataService
{
    List<Checklist> GetChecklists();
}
