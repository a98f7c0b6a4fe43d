namespace DrateTo.TeacherStudio.ServiceInterfaces;

public partial interface IDataService
{
    /// <summary>
    /// Scales the stored student pictures down and reports what it saved.
    /// </summary>
    Task OptimizePictures();
}
