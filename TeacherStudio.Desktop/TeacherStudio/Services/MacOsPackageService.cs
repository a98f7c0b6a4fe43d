/*
 * FamilyName has no setter and no initializer here, so it always reads null.
 */
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Services
{
    public class MacOsPackageService : IPackageService
    {
        public string FamilyName { get; }
    }
}
