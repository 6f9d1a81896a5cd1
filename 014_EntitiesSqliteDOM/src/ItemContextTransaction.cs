using System;
using System.Data;
using System.Linq;

namespace RenriNex.Entities
{
	/// <summary>
	/// A transaction of an <see cref="ItemContext"/>. Disposing it ends the context's transaction;
	/// at nesting level 0 the data access transaction is committed (changes are saved by <see cref="ItemContext.Save"/>).
	/// </summary>
	public class ItemContextTransaction : IDisposable
	{
		private readonly ItemContext context;
		private readonly IItemContextTransactionDataAccess dataAccess;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="context">Not null</param>
		/// <param name="isolationLevel">The isolation level of the data access transaction.</param>
		public ItemContextTransaction(ItemContext context, IsolationLevel isolationLevel)
		{
			this.context = context;
			dataAccess = context.DataAccess.CreateTransaction(isolationLevel);
		}

		/// <summary>
		/// Constructor for a transaction that continues the running data access transaction.
		/// </summary>
		protected ItemContextTransaction(ItemContext context, IItemContextTransactionDataAccess dataAccess)
		{
			this.context = context;
			this.dataAccess = dataAccess;
		}

		/// <summary>
		/// The context of this transaction.
		/// </summary>
		public ItemContext Context
		{
			get { return context; }
		}

		/// <summary>
		/// The data access of this transaction.
		/// </summary>
		public IItemContextTransactionDataAccess DataAccess
		{
			get { return dataAccess; }
		}

		internal IQueryable<T> QueryIntern<T>()
			where T : class
		{
			return dataAccess.CreateQueryable<T>();
		}

		/// <summary>
		/// Queries all items of the type, without any filter of the application.
		/// </summary>
		public IQueryable<T> QueryDirect<T>()
			where T : ItemBase
		{
			return dataAccess.CreateQueryable<T>();
		}

		/// <summary>
		/// Gets an item by its reference, without any filter of the application. Null if not found.
		/// </summary>
		public ItemBase GetItemDirect(Type type, ItemReference reference)
		{
			return (ItemBase) dataAccess.Get(type, reference.Id);
		}

		/// <summary>
		/// Ends the transaction.
		/// </summary>
		public void Dispose()
		{
			context.EndTransaction();
			if (context.TransactionNestingLevel == 0 && dataAccess.IsActive)
			{
				dataAccess.Commit();
			}
		}
	}

	/// <summary>
	/// A transaction of an <see cref="ItemContext"/> of the type T.
	/// </summary>
	public class ItemContextTransaction<T> : ItemContextTransaction
		where T : ItemContext
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ItemContextTransaction(ItemContext context, IsolationLevel isolationLevel)
			: base(context, isolationLevel)
		{
		}

		internal ItemContextTransaction(ItemContext context, IItemContextTransactionDataAccess dataAccess)
			: base(context, dataAccess)
		{
		}

		/// <summary>
		/// The context of this transaction.
		/// </summary>
		public new T Context
		{
			get { return (T) base.Context; }
		}
	}
}
