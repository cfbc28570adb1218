/*
 * Declares batch insertion of user product profile mappings, and reading the mappings back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using static Cyvolin.Enumerations;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IUserProductProfileMappingService
	{
		Task<List<UserProductProfileMapping>> InsertRangeLiveAsync(List<UserProductProfileMapping> items);

		/// <summary>
		/// The type is nullable, so callers may pass null instead of a profile type.
		/// </summary>
		Task<List<UserProductProfileMapping>> GetItemsLiveAsync(SystemProductProfileType? type); 
	}
}
