/*
 * Declares resizing of raw image bytes to a target width and height.
 */
namespace Cyvolin.Services
{
    public interface IImageService
    {
		byte[] ResizeImage(byte[] imageData, float width, float height);
	}
}
