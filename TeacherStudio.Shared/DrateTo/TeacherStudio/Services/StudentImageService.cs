using System;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;

namespace DrateTo.TeacherStudio.Services
{
    public class StudentImageService : IStudentImageService
    {
        private readonly ICameraCaptureService _cameraCaptureService;
        private readonly IStorageService _storageService;
        private readonly IPicturePickerService _picturePickerService;
        private readonly IBase64ByteToImageSourceService _base64ByteToImageSourceService;
        private readonly IPlatformService _platformService;
        private readonly ITeacherStudioSettingsService _settingsService;
        private readonly IMessageBoxService _messageBoxService;

        public StudentImageService(ICameraCaptureService cameraCaptureService, IStorageService storageService, IPicturePickerService picturePickerService, IBase64ByteToImageSourceService base64ByteToImageSourceService, IPlatformService platformService, ITeacherStudioSettingsService settingsService, IMessageBoxService messageBoxService)
        {
            _cameraCaptureService = cameraCaptureService;
            _storageService = storageService;
            _picturePickerService = picturePickerService;
            _base64ByteToImageSourceService = base64ByteToImageSourceService;
            _platformService = platformService;
            _settingsService = settingsService;
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Decodes the stored base64 picture into a platform image source at size 140, matching the
        /// thumbnail size used when storing.
        /// </summary>
        public async Task<object> GetImageSource(Student student)
        {
            var imageSource = await _base64ByteToImageSourceService.ConvertAsync(student.picture, null, 140).ConfigureAwait(false);
            return imageSource;
        }

        public async Task<(bool result, string image)> CapturePhoto()
        {
            try
            {
                if (OperatingSystem.IsAndroid())
                {
                    // The Android notice appears once. The flag is set only after the message box
                    // closes, so if showing it throws, it will be shown again next time.
                    if (!_settingsService.AndroidCameraPermissionInfoShown)
                    {
                        await _messageBoxService.ShowAsync(Resources.AndroidPhotoPermissionBugMessage, Resources.AndroidPhotoPermissionBugTitle);
                        _settingsService.AndroidCameraPermissionInfoShown = true;
                    }
                }
                else
                {
                    // Outside Android, camera capture and file picking share one gate, so only one
                    // picker dialog is open at a time.
                    await GlobalConstants.FileOpenPickerMutex.WaitAsync();
                }
                var imageCaptureData = await _cameraCaptureService.CaptureFileAsync(140u);
                try
                {
                    if (imageCaptureData.Success)
                    {
                        using (var sourceStream = await _picturePickerService.CreateThumbnaiImage(imageCaptureData.Stream, 140))
                        {
                            var image = Convert.ToBase64String(sourceStream.ToArray());
                            return (imageCaptureData.Success, image);
                        }
                    }
                    return (false, string.Empty);
                }
                finally
                {
                    // The capture stream is disposed only on success, because a failed capture
                    // result is not relied on to carry a stream.
                    if (imageCaptureData.Success)
                    {
                        await imageCaptureData.Stream.DisposeAsync();
                    }
                }
            }
            finally
            {
                // Releases the picker gate taken above on every exit path, including a failed
                // capture or a thrown exception, so later pickers are not blocked. Android never
                // takes the gate, so it must never release it either.
                if (!OperatingSystem.IsAndroid())
                {
                    GlobalConstants.FileOpenPickerMutex.Release();
                }
            }
        }

        public async Task<(bool result, string image)> ChoosePhoto(bool tryCrop)
        {
            try
            {
                if (!OperatingSystem.IsAndroid())
                {
                    await GlobalConstants.FileOpenPickerMutex.WaitAsync();
                }
                IStorageFileWrapper? imageFile = null;
                if (tryCrop)
                {
                    imageFile = await _picturePickerService.ChooseAndCropPicture(140, 140);
                }
                // A null result from the crop picker, or tryCrop being false, falls through to the
                // plain picker below. The cropped file is already 140 by 140, so its bytes are
                // stored as they are, with no thumbnail step.
                if (imageFile != null)
                {
                    var image = Convert.ToBase64String(await _picturePickerService.GetBytes(imageFile));
                    try
                    {
                        // The cropped file only holds the temporary crop. Failing to delete it is
                        // ignored, so that the chosen image is still returned.
                        await imageFile.DeleteAsync();
                    }
                    catch (Exception)
                    {

                    }
                    return (true, image);
                }
                imageFile = await _picturePickerService.ChoosePicture();
                // An invalid or cancelled selection gives (false, empty string), which is the same
                // result as a cancel.
                if (imageFile != null && imageFile.IsValid())
                {
                    return await ChooseImage(imageFile);
                }
                return (false, string.Empty);
            }
            finally
            {
                if (!OperatingSystem.IsAndroid())
                {
                    GlobalConstants.FileOpenPickerMutex.Release();
                }
            }
        }

        /// <summary>
        /// Shrinks the picked file to a 140 thumbnail and returns it as base64. The null check
        /// returns (false, empty string) without opening anything.
        /// </summary>
        private async Task<(bool result, string image)> ChooseImage(IStorageFileWrapper storageFile)
        {
            if (storageFile != null)
            {
                using (var sourceStream = await storageFile.OpenStreamForReadAsync())
                {
                    using (var resultStream = await _picturePickerService.CreateThumbnaiImage(sourceStream, 140))
                    {
                        var image = Convert.ToBase64String(resultStream.ToArray());
                        return (true, image);
                    }
                }
            }
            return (false, string.Empty);
        }
    }
}
