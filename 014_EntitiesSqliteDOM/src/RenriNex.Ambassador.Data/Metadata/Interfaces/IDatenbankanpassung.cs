/*
 * Exposes the current database version and a check that runs against a given connection
 * description.
 */
namespace RenriNex.Entities
{
	public interface IDatenbankanpassung
	{
		int DatabaseCurrentVersion { get; }
        
		void CheckForDatenbankanpassung( IConnectionDescription connectionDescription );
    }
}
