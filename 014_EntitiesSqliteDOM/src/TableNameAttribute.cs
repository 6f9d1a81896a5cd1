using System;

namespace RenriNex.Entities
{
	/// <summary>
	/// Maps an item type onto a database table.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TableNameAttribute : Attribute
	{
		private readonly string tableName;

		public TableNameAttribute(string tableName)
		{
			this.tableName = tableName;
		}

		public string TableName
		{
			get { return tableName; }
		}
	}
}
