using NHibernate.Transaction;

namespace RenriNex.Entities
{
	/// <summary>
	/// The transactions of the sessions are plain ADO.NET transactions (ItemContextTransaction), without
	/// enlisting in ambient System.Transactions.
	/// </summary>
	public class TransactionFactory : AdoNetTransactionFactory
	{
	}
}
