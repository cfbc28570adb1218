using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	/// <summary>
	/// Contract for registering this device with Azure Notification Hubs for push messages.
	/// </summary>
	public interface IAzureNotificationDeviceInstallationService
	{
		Task<DeviceInstallation> RegisterDeviceAsync();
		Task DeregisterDeviceAsync();
		/// <summary>
		/// Registers again, with the current tags, when the platform's push token has changed.
		/// </summary>
		Task RefreshRegistrationAsync();
	}
}
