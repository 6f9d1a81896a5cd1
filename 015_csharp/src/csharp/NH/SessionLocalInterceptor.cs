using System.Linq;
using System.Text.RegularExpressions;
using NHibernate;
using NHibernate.SqlCommand;

namespace RenriNex.Entities
{
	/// <summary>
	/// The interceptor of a session of an <see cref="NhItemContextDataAccess"/>: gives the user types and
	/// event listeners of the session access to the data access and its <see cref="ItemContext"/>.
	/// </summary>
	public class SessionLocalInterceptor : EmptyInterceptor
	{
		// NHibernate derives the table aliases from the class names (e.g. schüler0_), Firebird allows
		// only ASCII letters in unquoted identifiers
		private static readonly Regex nonAsciiAlias = new Regex("(?<![\"\\w$])[\\w$]*[^\\x00-\\x7F][\\w$]*\\d+_(?![\"\\w$])");

		private readonly NhItemContextDataAccess dataAccess;

		public SessionLocalInterceptor(NhItemContextDataAccess dataAccess)
		{
			this.dataAccess = dataAccess;
		}

		public NhItemContextDataAccess DataAccess
		{
			get { return dataAccess; }
		}

		public override SqlString OnPrepareStatement(SqlString sql)
		{
			foreach (var alias in nonAsciiAlias.Matches(sql.ToString()).Cast<Match>().Select(m => m.Value).Distinct())
			{
				sql = sql.Replace(alias, Regex.Replace(alias, "[^\\x00-\\x7F]", "x"));
			}
			return sql;
		}
	}
}
