namespace DrateTo.ServiceInterfaces;

public interface IPicturePickerService
{
    /// <summary>
    /// Null when the user cancelled.
    /// </summary>
    Task<IStorageFileWrapper> ChoosePicture();

    /// <summary>
    /// A temporary file with the cropped picture; null where cropping is not offered.
    /// </summary>
    Task<IStorageFileWrapper> ChooseAndCropPicture(int cropWidth, int cropHeight);

    Task<byte[]> GetBytes(IStorageFileWrapper storageFile);

    /// <summary>
    /// The picture scaled down to the requested size, as PNG.
    /// </summary>
    Task<MemoryStream?> CreateThumbnaiImage(Stream sourceStream, int requestedMinSide);
}
