/*
 * Declares one async call returning the reasons for a given system reason type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using static Cyvolin.Enumerations;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IReasonService
	{
		Task<List<Reason>> GetRangeLiveAsync(SystemReasonType type);
    }
}
