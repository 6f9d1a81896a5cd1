using System.Reflection;

namespace RenriNex.Entities
{
	/// <summary>
	/// Maps a simple type to a column name on an extension table, mapped with <see cref="TableNameAttribute" />.
	/// </summary>
	public class ExtensionMemberAttribute : MemberAttribute
	{
		private readonly string columnName;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="columnName"></param>
		public ExtensionMemberAttribute(string columnName)
		{
			this.columnName = columnName;
		}

		/// <summary>
		/// The name of the column. Not null
		/// </summary>
		public string ColumnName
		{
			get { return columnName; }
		}

		/// <summary>
		/// Creates a <see cref="ExtensionMemberDescription" />
		/// </summary>
		/// <param name="propInfo">Not null</param>
		/// <returns></returns>
		public override MemberDescription CreateMemberDescription(PropertyInfo propInfo)
		{
			// Passes itself so the description can read ColumnName; ItemType calls this once for
			// each annotated property.
			return new ExtensionMemberDescription(propInfo, this);
		}
	}
}
