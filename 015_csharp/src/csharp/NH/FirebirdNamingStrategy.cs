/*
 * Wraps every table and column name NHibernate derives in double quotes, so Firebird keeps
 * identifiers exactly as written instead of folding unquoted ones to upper case. Every method
 * routes its result through DoubleQuote.
 */
using System;
using NHibernate.Cfg;

namespace RenriNex.Entities
{
	[Serializable]
	class FirebirdNamingStrategy : INamingStrategy
	{
		public string ClassToTableName(string className)
		{
			return DoubleQuote(className);
		}
		
		public string PropertyToColumnName(string propertyName)
		{
			return DoubleQuote(propertyName);
		}
		
		public string TableName(string tableName)
		{
			return DoubleQuote(tableName);
		}
		
		public string ColumnName(string columnName)
		{
			return DoubleQuote(columnName);
		}
		
		public string PropertyToTableName(string className, string propertyName)
		{
			// The table name comes from the property name alone; className is ignored.
			return DoubleQuote(propertyName);
		}
		
		public string LogicalColumnName(string columnName, string propertyName)
		{
			// An explicit column name wins; a null, empty or whitespace name falls back to the
			// property name.
			if (!string.IsNullOrWhiteSpace(columnName))
			{
				return DoubleQuote(columnName);
			}
			return DoubleQuote(propertyName);
		}

		private static string DoubleQuote(string raw)
		{
			// Backticks and existing double quotes are stripped first so a name is never quoted
			// twice; `Order` and "Order" both end up as "Order" with one pair of quotes.
			raw = raw.Replace("`", "");
			raw = raw.Replace("\"", "");
			return $"\"{raw}\"";
		}
	}
}
