using System;
using System.IO;
using System.Threading.Tasks;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Cyvolin
{
    /// <summary>
    /// Both methods return null for every failure, denial or cancellation, so callers need only a
    /// null check and never see an exception.
    /// </summary>
    public static class MediaFunctions
    {
        /// <summary>
        /// Takes the photo async.
        /// </summary>
        /// <returns>The photo async.</returns>
        /// <param name="allowCropping">If set to <c>true</c> allow cropping.</param>
        public static async Task<byte[]> TakePhotoAsync(CameraDevice defaultCamera, bool allowCropping = false)
        {
            // Availability and permission are checked before any camera call; a missing device,
            // unsupported capture or refused permission yields null without prompting the camera.
            try
            {
                // Check if camera is available
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported) return null;

                // Check and request camera permissions
                var permissionResult = await Functions.CheckAndRequestCameraPermission();
                // Any status other than Granted, including Denied, Restricted or Unknown, ends the
                // attempt quietly.
                if (permissionResult != PermissionStatus.Granted) return null;

                // File naming
                string fileExtension = "jpg";
                // A fresh GUID per call keeps repeated captures from overwriting each other in the
                // "Cyvolin Pictures" folder.
                string fileName = $"{Guid.NewGuid().ToString()}.{fileExtension}";

                // Take Photo
                var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "Cyvolin Pictures",
                    Name = fileName,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 1000,

                    AllowCropping = allowCropping,
                    DefaultCamera = defaultCamera
                });
                // A null file means the user closed the camera without taking a photo.
                if (file == null) return null;

                // Get Stream Data
                var stream = file.GetStream();
                if (stream == null) return null;

                // Return Bytearray representing image
                var byteArray = Functions.ConvertToByteArray(stream);
                // The media file is disposed only after the bytes are copied, because the stream
                // comes from the file.
                file.Dispose();
                return byteArray;

            }
            catch (Exception ex)
            {
                // General Exception Handling
                ExceptionHandler.HandleException(ex);
                // Errors are passed to the shared handler and reported to the caller as null, the
                // same as a cancellation.
                return null;
            }
        }

        /// <summary>
        /// Picks the photo async.
        /// </summary>
        /// <returns>The photo async.</returns>
        public static async Task<byte[]> PickPhotoAsync()
        {
            // Photos are scaled so the longer side is at most 1000 pixels, matching the camera
            // path.
            try
            {
                // Check if we can use the feature
                if (!CrossMedia.Current.IsPickPhotoSupported) return null;

                // Check and request Storage read permissions
                var permissionResult = await Functions.CheckAndRequestStorageReadPermission();
                // Picking needs storage read access; without it null is returned before the
                // gallery opens.
                if (permissionResult != PermissionStatus.Granted) return null;

                // Pick Photo
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.MaxWidthHeight, MaxWidthHeight = 1000 });
                // A null file means the user left the gallery without choosing a photo.
                if (file == null) return null;
                
                // Get Stream Data
                var stream = file.GetStream();
                if (stream == null) return null;

                // Return Bytearray representing image
                var byteArray = Functions.ConvertToByteArray(stream);
                file.Dispose();
                return byteArray;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                return null;
            }
        }
    }
}
