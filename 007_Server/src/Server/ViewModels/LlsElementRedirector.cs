using RenriNex.ValreRix.Platform;

namespace RenriNex.ValreRix.Administration
{
	/// <summary>
	/// Umleitung der Seiten, die sie im Workflow-Attribut nennen: leitet an den untergeordneten Redirector weiter.
	/// </summary>
	public class LlsElementRedirector : Redirector
	{
		public LlsElementRedirector(IRedirector subRedirector = null)
			: base(subRedirector)
		{
		}
	}
}
