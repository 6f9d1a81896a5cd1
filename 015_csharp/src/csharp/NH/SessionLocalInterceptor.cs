using NHibernate;

namespace RenriNex.Entities
{
	/// <summary>
	/// The interceptor of a session of an <see cref="NhItemContextDataAccess"/>: gives the user types and
	/// event listeners of the session access to the data access and its <see cref="ItemContext"/>.
	/// </summary>
	public class SessionLocalInterceptor : EmptyInterceptor
	{
		private readonly NhItemContextDataAccess dataAccess;

		public SessionLocalInterceptor(NhItemContextDataAccess dataAccess)
		{
			this.dataAccess = dataAccess;
		}

		public NhItemContextDataAccess DataAccess
		{
			get { return dataAccess; }
		}
	}
}
