/*
 * Holds one NHibernate session for an ItemContext and provides the operations that context needs:
 * adding and removing items, proxy handling, dirty checks, transactions and resynchronizing cached
 * entities with the database. Every session it opens carries a SessionLocalInterceptor pointing
 * back here, which lets the post-load listener reach PerformItemInitialized and raise
 * ItemMaterialized. Sessions use FlushMode.Never, so changes are not flushed automatically;
 * NhItemContextTransactionDataAccess.Flush does it explicitly. LoadAllIntoOriginal and Reset close
 * the session, open a new one and reattach the cached entities, while objects that already
 * captured the old session keep it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using System.Collections;

namespace RenriNex.Entities
{
	public class NhItemContextDataAccess : IItemContextDataAccess
	{
		private readonly ItemContext context;
		private readonly ISessionFactory sessionFactory;
		/// <summary>
		/// Not readonly because LoadAllIntoOriginal and Reset replace it; Session always returns
		/// the current one.
		/// </summary>
		private ISession session;

		public ItemContext Context
		{
			get
			{
				return context;
			}
		}

		public ISession Session
		{
			get
			{
				return session;
			}
		}

		public NhItemContextDataAccess(ISessionFactory sessionFactory, ItemContext context)
		{
			this.context = context;
			this.sessionFactory = sessionFactory;
			this.session = sessionFactory.OpenSession(new SessionLocalInterceptor(this));
			session.FlushMode = FlushMode.Never;
		}

		public event EventHandler<ValueEventArgs> ItemMaterialized;

		public void Close()
		{
			if (session.IsOpen)
			{
				session.Close();
			}
		}

		public bool IsFetched(ItemBase item)
		{
			// An item counts as fetched unless it is an NHibernate proxy whose target is still
			// uninitialized; a plain object always counts as fetched.
			return !(item is NHibernate.Proxy.INHibernateProxy) || !((NHibernate.Proxy.INHibernateProxy)item).HibernateLazyInitializer.IsUninitialized;
		}

		public ItemBase UnProxy(ItemBase item)
		{
			if (item is NHibernate.Proxy.INHibernateProxy)
			{
				// GetImplementation returns the real object behind the proxy, loading it first if
				// it was not yet initialized.
				return (ItemBase)((NHibernate.Proxy.INHibernateProxy)item).HibernateLazyInitializer.GetImplementation();
			}
			return (item);
		}

		public Type GetProxiedType(ItemBase item)
		{
			if(item is NHibernate.Proxy.INHibernateProxy)
			{
				// For a proxy this returns the mapped entity class instead of the generated proxy
				// type, so callers see the same type for proxied and plain items.
				return ((NHibernate.Proxy.INHibernateProxy)item).HibernateLazyInitializer.PersistentClass;
			}
			return item.GetType();
		}

		/// <summary>
		/// Checks every entity in the session and stops at the first hit. First it looks for a
		/// Deleted entry. Then it asks the persister's FindDirty whether any property differs from
		/// the loaded snapshot. Last it asks each non-inverse collection's IItemCollection whether
		/// it changed. Returns false only when every entity passes all three checks.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				var sessionImplementor = session.GetSessionImplementation();
				var persistenceContext = sessionImplementor.PersistenceContext;
				// The keys are copied to an array so the loop walks a fixed snapshot while the
				// persistence context is queried.
				foreach (var entityKey in persistenceContext.EntityEntries.Keys.Cast<object>().ToArray())
				{
					var entityEntry = (NHibernate.Engine.EntityEntry)persistenceContext.EntityEntries[entityKey];

					if (entityEntry.Status == NHibernate.Engine.Status.Deleted)
					{
						return true;
					}

					var entity = persistenceContext.GetEntity(entityEntry.EntityKey);
					var entityPersister = session.GetSessionImplementation().Factory.GetEntityPersister(entityEntry.EntityName);
					var currentState = entityPersister.GetPropertyValues(entity);
					// FindDirty returns null when no property differs, otherwise the indexes of
					// the dirty properties.
					var fd = entityPersister.FindDirty(currentState, entityEntry.LoadedState, entity, sessionImplementor);
					if (fd != null)
					{
						return true;
					}

					for(int i = 0; i < entityPersister.PropertyNames.Length; i++)
					{
						if(currentState[i] is NHibernate.Collection.IPersistentCollection)
						{
							var ce = persistenceContext.GetCollectionEntry(currentState[i] as NHibernate.Collection.IPersistentCollection);
							// Inverse collections are skipped, and a collection without an entry
							// is still checked. The property is read by name, so the entity's
							// property of that name must return an IItemCollection.
							if(ce == null || !ce.LoadedPersister.IsInverse)
							{
								var itemCollection = (IItemCollection)entity.GetType().GetProperty(entityPersister.PropertyNames[i]).GetValue(entity, null);
								if (itemCollection.IsDirty)
								{
									return true;
								}
							}
						}
					}
				}
				return false;
			}
		}
		
		/// <summary>
		/// Makes each non-inverse collection of every cached entity take its current contents as
		/// its new baseline. It selects collections the same way IsDirty does and leaves scalar
		/// properties alone.
		/// </summary>
		public void ResetLoadedState()
		{
			var sessionImplementor = session.GetSessionImplementation();
			var persistenceContext = sessionImplementor.PersistenceContext;
			foreach (var entityKey in persistenceContext.EntityEntries.Keys.Cast<object>().ToArray())
			{
				var entityEntry = (NHibernate.Engine.EntityEntry)persistenceContext.EntityEntries[entityKey];

				var entity = persistenceContext.GetEntity(entityEntry.EntityKey);
				var entityPersister = session.GetSessionImplementation().Factory.GetEntityPersister(entityEntry.EntityName);
				var currentState = entityPersister.GetPropertyValues(entity);
				for (int i = 0; i < entityPersister.PropertyNames.Length; i++)
				{
					if (currentState[i] is NHibernate.Collection.IPersistentCollection)
					{
						var ce = persistenceContext.GetCollectionEntry(currentState[i] as NHibernate.Collection.IPersistentCollection);
						if (ce == null || !ce.LoadedPersister.IsInverse)
						{
							var itemCollection = (IItemCollection)entity.GetType().GetProperty(entityPersister.PropertyNames[i]).GetValue(entity, null);
							itemCollection.ResetLoadedState();
						}
					}
				}
			}
		}

		/// <summary>
		/// Re-reads the database state of every cached entity but keeps its in-memory edits, so the
		/// new session's loaded state matches the database and the edits show up as changes.
		/// Deleted entities are reattached and deleted again. Entities whose refresh or lock fails
		/// are queued for Save.
		/// </summary>
		public void LoadAllIntoOriginal()
		{
			var sessionImplementor = session.GetSessionImplementation();
			var persistenceContext = sessionImplementor.PersistenceContext;
			var entities = new List<object>();
			var nonEntities = new List<object>();

			// Entities are split by status before the session closes, because the entries are lost
			// with it.
			foreach (var entityKey in persistenceContext.EntityEntries.Keys.Cast<object>().ToArray())
			{
				var entityEntry = (NHibernate.Engine.EntityEntry)persistenceContext.EntityEntries[entityKey];
				var entity = persistenceContext.GetEntity(entityEntry.EntityKey);

				if (entityEntry.Status == NHibernate.Engine.Status.Deleted)
				{
					nonEntities.Add(entity);
				}
				else
				{
					entities.Add(entity);
				}
			}

			// Closing detaches every entity so each can be reattached to another session below.
			session.Close();

			var inserts = new List<object>();

			// Iterates a copy because the catch blocks remove entities from the list.
			foreach (var entity in entities.ToArray())
			{
				var localSession = sessionFactory.OpenSession(new SessionLocalInterceptor(this));
				var localSessionImplementor = localSession.GetSessionImplementation();
				var localPersistenceContext = localSessionImplementor.PersistenceContext;
				
				// A short-lived session is used only to test this one entity against the database.
				localSession.Update(entity);

				try
				{
					var localEntityEntry = localPersistenceContext.GetEntry(entity);
					var localEntityPersister = localSession.GetSessionImplementation().Factory.GetEntityPersister(localEntityEntry.EntityName);
					// Current values are saved, Refresh overwrites them with the database row,
					// SetPropertyValues puts the edits back, and a Read lock follows. If Refresh
					// or Lock throws either exception below, the entity is moved to the insert
					// list.
					var currentState = localEntityPersister.GetPropertyValues(entity);
					localSession.Refresh(entity);
					localEntityPersister.SetPropertyValues(entity, currentState);
					localSession.Lock(entity, NHibernate.LockMode.Read);
				}
				catch (StaleObjectStateException e)
				{
					inserts.Add(entity);
					entities.Remove(entity);
				}
				catch (UnresolvableObjectException e)
				{
					inserts.Add(entity);
					entities.Remove(entity);
				}
				finally
				{
					localSession.Close();
				}
			}
			
			// Opened like the constructor's session, with the same interceptor and flush mode.
			session = sessionFactory.OpenSession(new SessionLocalInterceptor(this));
			session.FlushMode = FlushMode.Never;
			sessionImplementor = session.GetSessionImplementation();
			persistenceContext = sessionImplementor.PersistenceContext;
			
			foreach (var entity in entities)
			{
				session.Update(entity);
			}
			// The same save-refresh-restore step as the test loop: the database values become the
			// loaded state and the edits become pending changes.
			foreach (var entity in entities)
			{
				var entityEntry = persistenceContext.GetEntry(entity);
				var entityPersister = session.GetSessionImplementation().Factory.GetEntityPersister(entityEntry.EntityName);
				var currentState = entityPersister.GetPropertyValues(entity);
				session.Refresh(entity);
				entityPersister.SetPropertyValues(entity, currentState);
			}
			foreach (var entity in nonEntities)
			{
				session.Update(entity);
			}
			foreach (var entity in nonEntities)
			{
				var entityEntry = persistenceContext.GetEntry(entity);
				var entityPersister = session.GetSessionImplementation().Factory.GetEntityPersister(entityEntry.EntityName);
				// The row is refreshed into the new session before Delete schedules its removal
				// again.
				session.Refresh(entity);
				session.Delete(entity);
			}
			// Queued entities are saved in the reverse of the order they were found.
			foreach(var entity in inserts.ToArray().AsEnumerable().Reverse())
			{
				session.Save(entity);
			}
		}
		
		/// <summary>
		/// Discards in-memory edits. Every cached entity, whatever its status, is collected, moved
		/// to a new session and refreshed there, which overwrites its properties with the database
		/// values.
		/// </summary>
		public void Reset()
		{
			var persistenceContext = session.GetSessionImplementation().PersistenceContext;
			var entities = new List<object>();
			foreach (var entityKey in persistenceContext.EntityEntries.Keys.Cast<object>().ToArray())
			{
				var entityEntry = (NHibernate.Engine.EntityEntry)persistenceContext.EntityEntries[entityKey];

				var entity = persistenceContext.GetEntity(entityEntry.EntityKey);
				entities.Add(entity);
			}
			session.Close();
			session = sessionFactory.OpenSession(new SessionLocalInterceptor(this));
			session.FlushMode = FlushMode.Never;
			foreach (var entity in entities)
			{
				session.Update(entity);
			}
			foreach (var entity in entities)
			{
				session.Refresh(entity);
			}
		}

		/// <summary>
		/// Reached from EntitiesPostLoadEventListener through the session's interceptor for each
		/// loaded ItemBase.
		/// </summary>
		internal void PerformItemInitialized(ItemBase item)
		{
			ItemMaterialized.InvokeSafe(this, new ValueEventArgs(item));
		}

		/// <summary>
		/// The transaction binds to the session current at this moment.
		/// </summary>
		public IItemContextTransactionDataAccess CreateTransaction(System.Data.IsolationLevel isolationLevel)
		{
			return new NhItemContextTransactionDataAccess(this, isolationLevel);
		}

		public ItemBase Add(ItemBase item)
		{
			session.Save(item);
			return item;
		}

		public void Remove(ItemBase item)
		{
			session.Delete(item);
		}

		/// <summary>
		/// Same as Add and Remove, for objects that are not ItemBase.
		/// </summary>
		public object AddIntern(object obj)
		{
			session.Save(obj);
			return obj;
		}

		public void RemoveIntern(object obj)
		{
			session.Delete(obj);
		}

		public IEnumerable<ItemBase> GetCachedItems()
		{
			var persistenceContext = session.GetSessionImplementation().PersistenceContext;
			var entities = new List<object>();
			foreach (var entityKey in persistenceContext.EntityEntries.Keys.Cast<object>().ToArray())
			{
				var entityEntry = (NHibernate.Engine.EntityEntry)persistenceContext.EntityEntries[entityKey];

				var entity = persistenceContext.GetEntity(entityEntry.EntityKey);

				// Only entries with status Loaded are kept, and objects that are not ItemBase are
				// filtered out on return.
				if(entityEntry.Status == NHibernate.Engine.Status.Loaded)
				{
					entities.Add(entity);
				}
			}
			return entities.OfType<ItemBase>();
		}
	}
}
