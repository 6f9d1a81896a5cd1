/*
 * Wraps one NHibernate transaction, begun at construction with the given isolation level on the
 * session that the NhItemContextDataAccess holds at that moment. Get, Flush and raw SQL all run on
 * that captured session. Raw commands are enlisted in the transaction so they run inside it.
 */
using System.Data;
using NHibernate;

namespace RenriNex.Entities
{
	public class NhItemContextTransactionDataAccess : IItemContextTransactionDataAccess
	{
		private readonly NhItemContextDataAccess contextDataAccess;
		private readonly ItemContext context;
		private readonly ISession session;
		private readonly ITransaction transaction;

		public bool IsActive
		{
			get
			{
				return transaction.IsActive;
			}
		}

		public NhItemContextTransactionDataAccess(NhItemContextDataAccess contextDataAccess, IsolationLevel isolationLevel)
		{
			this.contextDataAccess = contextDataAccess;
			context = contextDataAccess.Context;
			session = contextDataAccess.Session;
			this.transaction = session.BeginTransaction(isolationLevel);
		}

		public IItemContextTransactionQueryableDataAccess<T> CreateQueryable<T>() where T : class
		{
			return new NhItemContextTransactionQueryableDataAccess<T>(contextDataAccess);
		}

		public IItemContextTransactionQueryableDataAccess CreateQueryable(System.Type type)
		{
			// Builds NhItemContextTransactionQueryableDataAccess<type> at run time through its
			// constructor taking NhItemContextDataAccess, for callers that know the type only as a
			// value.
			return (IItemContextTransactionQueryableDataAccess)typeof(NhItemContextTransactionQueryableDataAccess<>).MakeGenericType(type).GetConstructor(new System.Type[] { typeof(NhItemContextDataAccess) }).Invoke(new object[] { contextDataAccess });
		}

		public T Get<T>(int id)
		{
			return session.Get<T>(id);
		}

		public object Get(System.Type type, int id)
		{
			return session.Get(type, id);
		}

		[System.Diagnostics.DebuggerNonUserCode]
		public void Flush()
		{
			try
			{
				session.Flush();
			}
			catch(StaleObjectStateException e)
			{
				// A stale-state conflict is rethrown as DBConcurrencyException, with the
				// NHibernate exception kept as InnerException.
				throw new System.Data.DBConcurrencyException("NHibernate-Exception, siehe InnerException", e);
			}
		}

		public void Commit()
		{
			transaction.Commit();
		}

		public void Rollback()
		{
			transaction.Rollback();
		}

		public bool IsCorrectVersion()
		{
			var command = context.ConnectionDescription.GetVersionCommand();
			command.Connection = session.Connection;
			// An ADO.NET command on a connection with an open transaction must be enlisted in it
			// before it can run.
			transaction.Enlist((System.Data.Common.DbCommand)command);
			// The scalar must be an int; the check passes only when it equals
			// Anpassung.DatabaseCurrentVersion.
			return (int)command.ExecuteScalar() == context.Anpassung.DatabaseCurrentVersion;
		}

		public object ExecuteScalar(string sql)
		{
			var command = context.ConnectionDescription.CreateCommand(sql);
			command.Connection = session.Connection;
			transaction.Enlist((System.Data.Common.DbCommand)command);
			return command.ExecuteScalar();
		}
	}
}
