/*
 * Lets the user choose a picture and turns image streams into small PNG thumbnails, using Avalonia
 * storage and bitmaps, MAUI Essentials and Maui.Graphics. ChoosePicture opens an Avalonia file
 * picker on macOS and UWP. On other platforms it uses the MAUI media picker, and
 * AvaloniaMediaFileConverter wraps the picked result as a storage file. CreateThumbnaiImage scales
 * with Maui.Graphics first and switches to Avalonia bitmap scaling when that throws
 * PlatformNotSupportedException. GetBytes reads a whole file into memory. Cropping, loading,
 * resizing and both PickImageAsync overloads throw NotSupportedException.
 */
using Avalonia.Platform.Storage;
using Avalonia.Platform.Storage.FileIO;
using FilePickerFileType = Avalonia.Platform.Storage.FilePickerFileType;
using DrateTo.ServiceInterfaces;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace TeacherStudio.Services;

public class AvaloniaPicturePickerService : IPicturePickerService
{
    private readonly IStorageService _storageService;
    private readonly IPlatformService _platformService;
    private readonly IMessageBoxService _messageBoxService;
    private readonly IFileOpenPickerService _fileOpenPickerService;
    private readonly AvaloniaMediaFileConverter _mediaFileConverter;
    private bool _isInitialized;

    public AvaloniaPicturePickerService(IStorageService storageService, 
        IPlatformService platformService, 
        IMessageBoxService messageBoxService, 
        IFileOpenPickerService fileOpenPickerService,
        AvaloniaMediaFileConverter mediaFileConverter)
    {
        _storageService = storageService;
        _platformService = platformService;
        _messageBoxService = messageBoxService;
        _fileOpenPickerService = fileOpenPickerService;
        _mediaFileConverter = mediaFileConverter;
    }
    
    public IStorageService StorageService => _storageService;

    private Task<bool> Init()
    {
        return Task.FromResult(true);
    }

    /// <summary>
    /// Init always yields true, so this check never stops ChoosePicture from going on.
    /// </summary>
    private async Task<bool> IsAvailable()
    {
        return await Init();
    }
    
    public virtual async Task<IStorageFileWrapper> ChoosePicture()
    {
        if (await IsAvailable())
        {
            MediaPickerOptions mediaPickerOptions = new MediaPickerOptions
            {
            };
            // Only iOS, Android, macOS and UWP count as granted; on every other platform the
            // picker returns null without asking.
            PermissionStatus p = PermissionStatus.Unknown;
            if (_platformService.IsiOs)
                p = PermissionStatus.Granted;
            if (OperatingSystem.IsAndroid())
            {
                p = PermissionStatus.Granted;
            }
            if (_platformService.IsMacOs || _platformService.IsUWP)
                p = PermissionStatus.Granted;
            if (p != PermissionStatus.Granted) return null;

            // On macOS and UWP a file picker limited to common image types is used. Other
            // platforms use the MAUI media picker.
            if (_platformService.IsMacOs || _platformService.IsUWP)
            {
                // The filter accepts files by extension pattern and, on Apple platforms, by the
                // image uniform type identifier.
                var picker = _fileOpenPickerService.CreateFileOpenPicker();
                picker.FileTypeFilters.Add(new FilePickerFileType("Images")
                {
                    Patterns = new string[] { "*.png", "*.jpg", "*.jpeg", "*.bmp" },
                    AppleUniformTypeIdentifiers = new string[] { "public.image" },
                });
                return await picker.PickSingleFileAsync(null);
            }
            else
            {
                FileResult photo = await MediaPicker.Default.PickPhotoAsync(mediaPickerOptions);
                // The converter turns the MAUI FileResult into the same wrapper type the
                // file-picker branch returns.
                return await _mediaFileConverter.GetFileFromMediaFile(photo);
            }
        }

        return null;
    }
    
    public async Task<IStorageFileWrapper> ConvertImageToJpegAsync(IStorageFileWrapper sourceFile, IStorageFileWrapper outputFile, double jpegImageQuality = 0.85)
    {
        return sourceFile;
    }

    /// <summary>
    /// The input is read as PNG and the output is always PNG. Downsize keeps the aspect ratio. The
    /// returned stream is left positioned at its end, so callers must rewind before reading. It
    /// returns null when the image cannot be loaded.
    /// </summary>
    public async Task<MemoryStream?> CreateThumbnaiImage(Stream sourceStream, int requestedMinSide)
    {
        // A copy, as Maui.Graphics' plain build closes the stream before it finds it can't scale.
        var source = new MemoryStream();
        await sourceStream.CopyToAsync(source);
        source.Seek(0, SeekOrigin.Begin);
        // Only PlatformNotSupportedException is caught; any other exception from loading or
        // scaling reaches the caller.
        try
        {
        IImage image = PlatformImage.FromStream(source, ImageFormat.Png);
        if (image != null)
        {
            // Passing true lets Downsize dispose the original image once the scaled copy exists.
            IImage scaledImage = image.Downsize(requestedMinSide, true) ;
            MemoryStream destStream = new MemoryStream();
            destStream.Seek(0, SeekOrigin.Begin);
            await scaledImage.SaveAsync(destStream, ImageFormat.Png);
            return destStream;
        }
        }
        catch (PlatformNotSupportedException)
        {
            // Maui.Graphics scales images only in its platform builds; elsewhere Avalonia does it.
            using var bitmap = new global::Avalonia.Media.Imaging.Bitmap(new MemoryStream(source.ToArray()));
            // The factor is based on the longer side and capped at 1, so small images are never
            // enlarged. For example, requestedMinSide 200 on an 800 by 600 image gives min(1,
            // 200/800) = 0.25, and the bitmap becomes 200 by 150.
            var scale = Math.Min(1.0, (double)requestedMinSide / Math.Max(bitmap.PixelSize.Width, bitmap.PixelSize.Height));
            // Each side is kept at least 1 pixel, so a very thin image still produces a valid
            // bitmap.
            using var scaledBitmap = bitmap.CreateScaledBitmap(new global::Avalonia.PixelSize(Math.Max(1, (int)(bitmap.PixelSize.Width * scale)), Math.Max(1, (int)(bitmap.PixelSize.Height * scale))));
            MemoryStream destStream = new MemoryStream();
            // Bitmap.Save writes PNG, so this branch gives the same output format as the
            // Maui.Graphics branch.
            scaledBitmap.Save(destStream);
            return destStream;
        }

        // This is reached only when FromStream returns null without throwing.
        return null;
    }

    public Task<byte[]> CropImage(IStorageFileWrapper storageFile, uint x, uint y, uint w, uint h, double scale)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// The whole file is buffered in memory, so the size of the returned array equals the length of
    /// the file.
    /// </summary>
    public async Task<byte[]> GetBytes(IStorageFileWrapper storageFile)
    {
        using (var memoryStream = new MemoryStream())
        {
            // The source stream is not disposed here.
            var s = await storageFile.OpenStreamForReadAsync();
            // The copy is synchronous even though the stream was opened asynchronously.
            s.CopyTo(memoryStream);
            return memoryStream.ToArray();
        }
    }

    public Task<object> LoadImage(IStorageFileWrapper storageFile)
    {
        throw new NotSupportedException();
    }

    public Task<ImageCapturedEventArgs> PickImageAsync(uint scaledHeightOrWidth)
    {
        throw new NotSupportedException();
    }

    public Task<IStorageFileWrapper> PickImageAsync(bool saveToTemp = false)
    {
        throw new NotSupportedException();
    }

    public Task<byte[]> ResizeImage(IStorageFileWrapper storageFile, uint scaledHeightOrWidth,
        PictureScaleStrategy strategy)
    {
        throw new NotSupportedException();
    }

    public virtual Task<IStorageFileWrapper> ChooseAndCropPicture(int cropWidth, int cropHeight)
    {
        throw new NotSupportedException();
    }
}
