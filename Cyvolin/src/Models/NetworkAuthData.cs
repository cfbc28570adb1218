/*
 * Two plain property bags: one holds a network's name, icon and two colors, the other adds an id,
 * a logo and a picture.
 */
namespace Cyvolin.Models
{
	public class AuthNetwork
	{
		public string Name { get; set; }
		public string Icon { get; set; }
		public string Background { get; set; }
		public string Foreground { get; set; }

	}

	public class NetworkAuthData
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Logo { get; set; }
		public string Picture { get; set; }
		public string Background { get; set; }
		public string Foreground { get; set; }
	}
}
