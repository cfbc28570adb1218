/*
 * Exposes the push token, notification support flag and device id, and builds tagged device
 * installations.
 */
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IDeviceInstallationService
	{
		string Token { get; set; }

		bool NotificationsSupported { get; }

		string GetDeviceId();

		DeviceInstallation GetDeviceInstallation(params string[] tags);
	}
}
