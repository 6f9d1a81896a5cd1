/*
 * Enumerates three instance phases: loading data, opening, opened.
 */
namespace RenriNex.Ambassador.Platform
{
	public enum DesktopInstancePhase
	{
		LoadingData,
		Opening,
		Opened
	}
}
