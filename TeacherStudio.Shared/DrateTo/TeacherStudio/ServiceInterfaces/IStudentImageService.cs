using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IStudentImageService
{
    Task<object> GetImageSource(Student student);
    Task<(bool result, string image)> CapturePhoto();
    /// <summary>
    /// tryCrop defaults to false, so no crop is tried unless the caller asks for one.
    /// </summary>
    Task<(bool result, string image)> ChoosePhoto(bool tryCrop = false);
}
