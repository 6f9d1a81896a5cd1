using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Basismodul
{
	/// <summary>
	/// Umleitung der Seiten, die sie im Workflow-Attribut nennen: leitet an den untergeordneten Redirector weiter.
	/// </summary>
	public class ValidationRedirector : Redirector
	{
		public ValidationRedirector(IRedirector subRedirector = null)
			: base(subRedirector)
		{
		}
	}
}
