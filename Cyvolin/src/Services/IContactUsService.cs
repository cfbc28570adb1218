/*
 * Declares one async call that inserts or updates a contact-us submission.
 */
using System.Threading.Tasks;
using Cyvolin.Models;

namespace Cyvolin.Services
{
	public interface IContactUsService
	{
		Task<ContactUs> InsertOrUpdateItemLiveAsync(ContactUs item);
	}
}
