using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace RenriNex.Entities
{
	/// <summary>
	/// The ItemContext defines the scope of persistence for the ItemBase-objects.
	/// </summary>
	public class ItemContext : DisposableObject
	{
		/// <summary>
		/// Triggered when the Item is initialized.
		/// </summary>
		public event EventHandler<ValueEventArgs<ItemBase>> ItemInitialized;

		private readonly Dictionary<string, ExtensionSchema> extensionSchemas = new Dictionary<string, ExtensionSchema>();
		private readonly ItemMetadata metadata;
		private readonly IItemContextDataAccess dataAccess;
		private readonly IDatenbankanpassung anpassung;
		private readonly IItemConflictSolver conflictSolver;
		private readonly LazyIndexedEnumerable<Type, DynamicItemType> dynamicTypes;
		private readonly IConnectionDescription connectionDescription;
		private readonly IExpressionConverter expressionConverter;
		private ItemContextTransaction transaction;

		/// <summary>
		/// Construcor
		/// </summary>
		/// <param name="owner">Not null</param>
		/// <param name="persistenceServiceDataAccess">Not null</param>
		/// <param name="anpassung">Not null</param>
		/// <param name="conflictSolver">Not null</param>
		/// <param name="assembly">Not null</param>
		/// <param name="expressionConverter">May be null. If expressions have to be converted, this must not be null.</param>
		/// <exception cref="ArgumentNullException">owner==null || persistenceServiceDataAccess==null || anpassung==null || conflictSolver==null || assembly==null</exception>
		public ItemContext(
			DisposableObject owner,
			IItemPersistenceServiceDataAccess persistenceServiceDataAccess,
			IDatenbankanpassung anpassung,
			IItemConflictSolver conflictSolver,
			Assembly assembly,
			IExpressionConverter expressionConverter = null)
			: base(owner)
		{
			this.anpassung = anpassung;
			this.conflictSolver = conflictSolver;
			this.expressionConverter = expressionConverter;
			connectionDescription = persistenceServiceDataAccess.ConnectionDescription;
			metadata = ItemMetadata.GetMetadata(assembly);
			dataAccess = persistenceServiceDataAccess.CreateItemContextDataAccess(this);

			dataAccess.ItemMaterialized += dataAccess_ItemMaterialized;
			dynamicTypes = new LazyIndexedEnumerable<Type, DynamicItemType>(
				metadata.ManagedTypes,
				type => new DynamicItemType(ItemType.GetItemType(type), this),
				null);
		}

		/// <summary>
		/// Closes the data access when the context is disposed.
		/// </summary>
		protected override void OnDisposed()
		{
			dataAccess.Close();
		}

		/// <summary>
		/// The <see cref="ItemMetadata" />
		/// </summary>
		public ItemMetadata Metadata
		{
			get { return metadata; }
		}

		internal IItemContextDataAccess DataAccess
		{
			get { return dataAccess; }
		}

		/// <summary>
		/// The connection description.
		/// </summary>
		public IConnectionDescription ConnectionDescription
		{
			get { return connectionDescription; }
		}

		/// <summary>
		/// The <see cref="IDatenbankanpassung" />
		/// </summary>
		public IDatenbankanpassung Anpassung
		{
			get { return anpassung; }
		}

		/// <summary>
		/// The <see cref="IItemConflictSolver" />
		/// </summary>
		public IItemConflictSolver ConflictSolver
		{
			get { return conflictSolver; }
		}

		/// <summary>
		/// true if there are modifications to save.
		/// </summary>
		public bool IsDirty
		{
			get { return dataAccess.IsDirty; }
		}

		/// <summary>
		/// Gets the nesting level of transaction ressources maintained by the context.
		/// </summary>
		internal int TransactionNestingLevel { get; private set; }

		/// <summary>
		/// May be null, if no conversion of expressions is used.
		/// </summary>
		public IExpressionConverter ExpressionConverter
		{
			get { return expressionConverter; }
		}

		internal Dictionary<string, ExtensionSchema> ExtensionSchemas
		{
			get { return extensionSchemas; }
		}

		/// <summary>
		/// Constructs a new instance of the specified type. The type needs to have a parameter-less constructor.
		/// If the type repesents an ItemBase-class, the new instance has the state newCreated.
		/// </summary>
		/// <param name="type">Not null</param>
		/// <returns>Is not null</returns>
		/// <exception cref="ArgumentNullException">type==null</exception>
		/// <exception cref="InvalidCastException">If a value is returned, thet is not null and the type is not derived form T.</exception>
		public object Create(Type type)
		{
			return CreateStandard(type);
		}

		/// <summary>
		/// Constructs a new instance of the specified type. The type needs to have a parameter-less constructor.
		/// If the type repesents an ItemBase-class, the new instance has the state newCreated.
		/// </summary>
		/// <returns>Is not null</returns>
		public T Create<T>()
			where T : ItemBase, IStandardConstructable
		{
			return (T) CreateStandard(typeof (T));
		}

		/// <summary>
		/// Constructs a new instance of the specified type. The type needs to have a parameter-less constructor.
		/// If the type repesents an ItemBase-class, the new instance has the state newCreatedTransient.
		/// </summary>
		/// <returns>Is not null</returns>
		public T CreateTransient<T>()
			where T : ItemBase, IStandardConstructable
		{
			var item = (T) typeof (T).GetConstructor(
				BindingFlags.NonPublic | BindingFlags.Public |
				BindingFlags.Instance,
				null,
				new Type[0],
				null
				).Invoke(new object[0]);
			item.InitNewCreatedTransient(this);
			return item;
		}

		/// <summary>
		/// Constructs a new property value. In opposite to <see cref="Create(Type)"/> no
		/// design-pattern like Moment are taken.
		/// </summary>
		/// <param name="type">Is not null</param>
		/// <returns>Is not null</returns>
		/// <exception cref="ArgumentNullException">type==null</exception>
		public virtual object CreateNewPropertyValue(Type type)
		{
			return Create(type);
		}

		/// <summary>
		/// Determines, if the type is a managed type in the context's metadata assembly.
		/// </summary>
		/// <param name="type">Not null</param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException">If type is null.</exception>
		public virtual bool IsManagedType(Type type)
		{
			return metadata.IsManagedType(type);
		}

		/// <summary>
		/// The <see cref="DynamicItemType" /> of a managed Type. <br />
		/// <seealso cref="IsManagedType" />
		/// </summary>
		/// <param name="type">Not null</param>
		/// <returns>Is not null</returns>
		/// <exception cref="KeyNotFoundException">!<see cref="IsManagedType" /></exception>
		/// <exception cref="ArgumentNullException">type==null</exception>
		public DynamicItemType GetItemType(Type type)
		{
			return dynamicTypes[type];
		}

		/// <summary>
		/// The <see cref="DynamicItemType" /> of a <see cref="ItemTypeReference" />.
		/// </summary>
		/// <param name="typeReference">Not null</param>
		/// <returns>Is not null</returns>
		/// <exception cref="InvalidOperationException">IsManagedType((<see cref="Metadata"/>.)GetType(typeReference))==false</exception>
		/// <exception cref="ArgumentNullException">typeReference==null</exception>
		public IItemType GetItemType(ItemTypeReference typeReference)
		{
			return dynamicTypes[metadata.GetType(typeReference)];
		}

		/// <summary>
		/// Returns true, if the member is initialized. Not initialized members may happen, if an item is
		/// not completely fetched from the database.
		/// </summary>
		/// <param name="item">Not null</param>
		/// <exception cref="ArgumentNullException">item==null</exception>
		public bool IsFetched(ItemBase item)
		{
			return dataAccess.IsFetched(item);
		}

		/// <summary>
		/// Invokes the handler once the object is completely fetched.
		/// </summary>
		/// <param name="item">Not null</param>
		/// <param name="handler">Not null</param>
		/// <exception cref="ArgumentNullException">item==null || handler==null</exception>
		public void OnceFetched(ItemBase item, EventHandler handler)
		{
			if (IsFetched(item))
			{
				handler(item, EventArgs.Empty);
				return;
			}
			EventHandler<ValueEventArgs<ItemBase>> h = null;
			h = (sender, e) =>
			    {
			    	var i = e.Value;
			    	if (i.GetType() == dataAccess.GetProxiedType(item) && i.Id == item.Id)
			    	{
			    		ItemInitialized -= h;
			    		handler(item, EventArgs.Empty);
			    	}
			    };
			ItemInitialized += h;
		}

		/// <summary>
		/// Gets the ItemContextTransaction of the current thread.
		/// </summary>
		/// <param name="isolationLevel">Specifies the IsolationLevel of a new transaction, if nesting level is 0 at the begin of this method.</param>
		/// <returns>Is not null</returns>
		public ItemContextTransaction BeginTransaction(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
		{
			TransactionNestingLevel++;
			if (transaction == null)
			{
				transaction = new ItemContextTransaction(this, isolationLevel);
			}
			return transaction;
		}

		/// <summary>
		/// Gets the ItemContextTransaction of the current thread.
		/// </summary>
		/// <param name="isolationLevel">Specifies the IsolationLevel of a new transaction, if nesting level is 0 at the begin of this method.</param>
		/// <returns>Is not null</returns>
		public ItemContextTransaction<T> BeginTransaction<T>(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
			where T : ItemContext
		{
			TransactionNestingLevel++;
			if (transaction == null)
			{
				transaction = new ItemContextTransaction<T>(this, isolationLevel);
			}
			else if (!(transaction is ItemContextTransaction<T>))
			{
				transaction = new ItemContextTransaction<T>(this, transaction.DataAccess);
			}
			return (ItemContextTransaction<T>) transaction;
		}

		internal void EndTransaction()
		{
			TransactionNestingLevel--;
			if (TransactionNestingLevel == 0)
			{
				transaction = null;
			}
		}

		/// <summary>
		/// Executes the action with an automatic <see cref="ItemContextTransaction"/> and flushes and commits the transaction.
		/// </summary>
		/// <param name="action">The action</param>
		/// <param name="isolationLevel">If the transaction is created, the specified isolation level is used. Otherwise this parameter is ignored.</param>
		/// <exception cref="InvalidOperationException">There is a running transaction</exception>
		public void Save<T>(Action<ItemContextTransaction<T>> action, IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
			where T : ItemContext
		{
			if (transaction != null)
			{
				throw new InvalidOperationException();
			}
			TransactionNestingLevel++;
			transaction = new ItemContextTransaction<T>(this, isolationLevel);
			try
			{
				action((ItemContextTransaction<T>)transaction);
				transaction.DataAccess.Flush();
				transaction.DataAccess.Commit();
				dataAccess.ResetLoadedState();
			}
			catch (DBConcurrencyException)
			{
				transaction.DataAccess.Rollback();
				transaction = null;
				if (conflictSolver != null)
				{
					conflictSolver.Solve(this);
				}
				else
				{
					throw;
				}
			}
			catch (Exception)
			{
				transaction.DataAccess.Rollback();
				throw;
			}
			finally
			{
				TransactionNestingLevel--;
				transaction = null;
			}
		}

		/// <summary>
		/// Executes the action with an automatic <see cref="ItemContextTransaction"/> and flushes and commits the transaction.
		/// </summary>
		/// <param name="isolationLevel">If the transaction is created, the specified isolation level is used. Otherwise this parameter is ignored.</param>
		/// <exception cref="InvalidOperationException">There is a running transaction</exception>
		[DebuggerNonUserCode]
		public void Save(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
		{
			Save<ItemContext>(tx => { }, isolationLevel);
		}

		/// <summary>
		/// Loads all ItemBase-objects into the Original collection. Not needed in AtWork-Projects
		/// because there are implemented solutions there.
		/// </summary>
		public void LoadAllIntoOriginal()
		{
			dataAccess.LoadAllIntoOriginal();
		}

		/// <summary>
		/// Resets the context. This mainly affects collections.
		/// </summary>
		public void Reset()
		{
			dataAccess.Reset();
		}

		/// <summary>
		/// Gets chaced items of the specified type.
		/// </summary>
		/// <typeparam name="T">Not null</typeparam>
		/// <returns></returns>
		public IEnumerable<T> Cached<T>()
			where T : ItemBase
		{
			return dataAccess.GetCachedItems().OfType<T>();
		}

		private void dataAccess_ItemMaterialized(object sender, ValueEventArgs e)
		{
			if (e.Value is ItemBase)
			{
				var item = (ItemBase) e.Value;
				item.Init(this);
				ItemInitialized.InvokeSafe(this, new ValueEventArgs<ItemBase>(item));
			}
		}

		/// <summary>
		/// Provides easy creation of objects. This method is used bz <see cref="Create(Type)"/>.
		/// In opposie to <see cref="Create(Type)"/>, this method is never supposed to be overriden.
		/// </summary>
		/// <param name="type">Is not null</param>
		/// <returns>Is not null</returns>
		/// <exception cref="ArgumentNullException">type==null</exception>
		/// <exception cref="InvalidCastException">The type is not derived form the specified one.</exception>
		protected virtual object CreateStandard(Type type)
		{
			return CreateDirect(type);
		}

		/// <summary>
		/// Provides easy creation of objects.
		/// </summary>
		/// <param name="type">Is not null</param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException">type==null</exception>
		/// <exception cref="InvalidCastException">The type is not derived form the specified one.</exception>
		public object CreateDirect(Type type)
		{
			var newItem = (ItemBase) type
				.GetConstructor(
					BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
					null,
					new Type[0],
					null)
				.Invoke(new object[0]);
			var item = dataAccess.Add(newItem);
			item.InitNewCreated(this);
			return item;
		}

		/// <summary>
		/// Checks the database version for usability. Throws <see cref="DatabaseVersionException" />.
		/// </summary>
		public void CheckDatabaseVersionUsable()
		{
			anpassung.CheckForDatenbankanpassung(connectionDescription);
		}

		/// <summary>
		/// Checks uf the database is usable.
		/// </summary>
		/// <returns>True, if the database has the same version as required by the application.</returns>
		public bool IsDatabaseVersionUsable()
		{
			try
			{
				anpassung.CheckForDatenbankanpassung(connectionDescription);
				return true;
			}
			catch (DatabaseVersionException)
			{
				return false;
			}
		}

		internal void CheckForDatenbankanpassung()
		{
			anpassung.CheckForDatenbankanpassung(connectionDescription);
		}

		internal void AddIntern(object obj)
		{
			dataAccess.AddIntern(obj);
		}

		internal void RemoveIntern(object obj)
		{
			dataAccess.RemoveIntern(obj);
		}

		/// <summary>
		/// Returns the name of the extension table.
		/// </summary>
		/// <param name="itemType">Not null</param>
		/// <returns>Not null</returns>
		/// <exception cref="ArgumentNullException">itemType==null</exception>
		protected internal virtual string GetExtensionTableName(ItemType itemType)
		{
			return itemType.TableName;
		}
	}

	/// <summary>
	/// Argument of an event.
	/// </summary>
	public class ValueEventArgs : EventArgs
	{
		private readonly object value;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="value">Not null</param>
		/// <exception cref="ArgumentNullException">value==null</exception>
		public ValueEventArgs(object value)
		{
			this.value = value;
		}

		/// <summary>
		/// Not null
		/// </summary>
		public object Value
		{
			get { return value; }
		}
	}
}
