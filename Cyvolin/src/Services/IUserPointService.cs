/*
 * Declares reading a point balance, submitting scanned QR text, and listing point movements.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IUserPointService
	{
		Task<UserPointBalance> GetBalance();

		Task<UserPointScanResult> Scan_QR(string scanText);

		/// <summary>
		/// Both date bounds are nullable, and skip offsets the movement list.
		/// </summary>
		Task<List<UserPointMovement>> GetMovement(DateTime? dateFrom, DateTime? dateTo, int skip);
	}
}
