/*
 * Contract with a single Logout operation, which TopicFactory implements by raising
 * LogoutRequested.
 */
namespace RenriNex.ValreRix.Platform
{
	public interface IBrowserSessionService
	{
		void Logout();
	}
}
