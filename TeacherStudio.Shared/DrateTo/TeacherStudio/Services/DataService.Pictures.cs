/*
 * Shrinks the student pictures stored as Base64 text by re-encoding each one through the picture
 * picker service's thumbnail maker. The first exception ends the loop; pictures already rewritten
 * stay saved, and the user sees an error message instead of a total.
 */
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

public partial class DataService : IDataService
{
    /// <summary>
    /// Scales every student picture down to the 140 px the picture services store, keeps a result
    /// only where it is smaller, then closes the progress dialog the settings opened and reports
    /// the saved space.
    /// </summary>
    public async Task OptimizePictures()
    {
        // Counted in Base64 characters, not decoded bytes, and only formatted by ToFileSize for
        // display.
        long saved = 0;
        var failed = false;
        try
        {
            var picturePickerService = IoC.GetService<IPicturePickerService>();
            foreach (var student in _connection.Table<Student>().Where(s => s.picture != null).ToList())
            {
                using var source = new MemoryStream(Convert.FromBase64String(student.picture));
                using var result = await picturePickerService.CreateThumbnaiImage(source, 140);
                var picture = result == null ? null : Convert.ToBase64String(result.ToArray());
                // A null result, or one that is not shorter, leaves the stored picture alone.
                // Example: 10,000 characters becoming 6,000 adds 4,000 to saved.
                if (picture != null && picture.Length < student.picture.Length)
                {
                    saved += student.picture.Length - picture.Length;
                    student.picture = picture;
                    UpdateObject(student);
                }
            }
        }
        catch (Exception)
        {
            failed = true;
        }

        // Runs after success and after failure, so the dialog closes either way.
        IoC.GetService<IContentDialogService>().Cancel();
        if (failed)
        {
            await _messageBoxService.ShowAsync(Resources.OptimizePicturesErrorMessage, Resources.OptimizePicturesError);
        }
        else
        {
            // A total of zero shows the not-necessary message instead of a size.
            await _messageBoxService.ShowAsync(saved > 0 ? string.Format(Resources.OptimizePicturesResult, saved.ToFileSize()) : Resources.OptimizePicturesNotNecessaryResult, Resources.OptimizePictures);
        }
    }
}
