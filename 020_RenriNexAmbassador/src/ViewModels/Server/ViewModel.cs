/*
 * Forms a tree of view models in which each node owns a Unity container created as a child of its
 * owner's container. Registrations made higher up are therefore visible below, and each node
 * registers itself as the ViewModel to resolve. Model-to-view-model templates come from
 * ModelTypeAttribute and are looked up locally by type hierarchy, then up the owner chain. Create
 * uses them to wrap values, and Delay runs work later unless the view model has been disposed by
 * then.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Unity;
using Unity.Lifetime;
using log4net;
using RenriNex.Remoting.Server;
using System.Reflection;

namespace RenriNex.ViewModels
{
	/// <summary>
	/// Represents an abstract type for all view models.
	/// </summary>
	public class ViewModel : ViewModelBase
	{
		readonly ViewModel owner;
		readonly IViewModelFactory factory;

		readonly IUnityContainer container;

		readonly Dictionary<Type, Type> dictModelTemplates = new Dictionary<Type, Type>();
		readonly Dictionary<Type, Type> dictModelTemplatesReverse = new Dictionary<Type, Type>();

		/// <summary>
		/// Initializes a new instance of the <see cref="RenriNex.ViewModels.ViewModel"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		public ViewModel(ViewModel owner, IViewModelFactory factory = null, bool suppressInit = false)
			: base(owner, suppressInit)
		{
			this.owner = owner;
			this.factory = factory ?? new ViewModelFactory();

			if (owner != null)
				this.container = owner.container.CreateChildContainer();
			else
				this.container = new UnityContainer();

			// The externally controlled lifetime keeps the container from disposing this view
			// model. A template resolved in a child container gets this node as its ViewModel
			// dependency.
			container.RegisterInstance<ViewModel>(this, new ExternallyControlledLifetimeManager());
		}

		public override void Dispose()
		{
			base.Dispose();
			container.Dispose();
		}

        [RemoteExclude]
		public ViewModel Owner
		{
			get
			{
				return owner;
			}
		}

		protected internal IViewModelFactory Factory
		{
			get
			{
				return factory;
			}
		}

		public void RegisterType(Type type)
		{
			container.RegisterType(type, new TransientLifetimeManager());
		}

		public void RegisterInstance<T>(T instance, string name = null)
		{
			// View models get an externally controlled lifetime so this container never disposes
			// them, while other instances use the container's default lifetime.
			if (instance is ViewModel)
			{
				if (name == null)
					container.RegisterInstance<T>(instance, new ExternallyControlledLifetimeManager());
				else
					container.RegisterInstance<T>(name, instance, new ExternallyControlledLifetimeManager());
			}
			else
			{
				if (name == null)
					container.RegisterInstance<T>(instance);
				else
					container.RegisterInstance<T>(name, instance);
			}
		}

		public void RegisterInstance(Type type, object instance, string name = null)
		{
			if (instance is ViewModel)
			{
				if (name == null)
					container.RegisterInstance(type, instance, new ExternallyControlledLifetimeManager());
				else
					container.RegisterInstance(type, name, instance, new ExternallyControlledLifetimeManager());
			}
			else
			{
				if (name == null)
					container.RegisterInstance(type, instance);
				else
					container.RegisterInstance(type, name, instance);
			}
		}

		public bool IsRegistered<T>()
		{
			return container.IsRegistered<T>();
		}

		public T Resolve<T>(string name = null)
		{
			if (name == null)
			{
				return container.Resolve<T>();
			}
			return container.Resolve<T>(name);
		}

		public object Resolve(Type type, string name = null)
		{
			if (name == null)
			{
				return container.Resolve(type);
			}
			return container.Resolve(type, name);
		}

		public void RegisterTemplates(Assembly assembly)
		{
			foreach (Type type in assembly.GetTypes())
			{
				ModelTypeAttribute attrFor = type.FindAttribute<ModelTypeAttribute>();
				if (attrFor != null)
				{
					// Add throws if two types in the assembly name the same model type, or if the
					// same assembly is registered twice.
					dictModelTemplates.Add(attrFor.Type, type);
					dictModelTemplatesReverse.Add(type, attrFor.Type);
				}
			}
		}

		public Type FindTemplate(Type typeModel)
		{
			Type typeViewModel = FindTemplateLocal(typeModel);
			if (typeViewModel != null)
				return typeViewModel;
			if (owner != null)
				return owner.FindTemplate(typeModel);
			return null;
		}

		Type FindTemplateLocal(Type typeModel)
		{
			// Lookup order is the exact type, then the base type chain, then the first implemented
			// interface that has a template. If Person implements IEntity and only IEntity has a
			// template, Person resolves to that template. An unmapped interface has a null
			// BaseType, which ends the search.
			if (dictModelTemplates.Keys.Count == 0)
				return null;

			if (dictModelTemplates.ContainsKey(typeModel))
			{
				return dictModelTemplates[typeModel];
			}
			else
			{
				if (typeModel == typeof(object))
					return null;

				if (typeModel.BaseType == null)
					return null;

				Type typeViewModel = FindTemplateLocal(typeModel.BaseType);
				if (typeViewModel != null)
					return typeViewModel;

				Type itf = typeModel.GetInterfaces().FirstOrDefault(t => FindTemplateLocal(t) != null);
				if (itf != null)
					return dictModelTemplates[itf];

				return null;
			}
		}
		
		public object Create(object value)
		{
			// Strings are checked before IEnumerable because a string is enumerable and would
			// otherwise be wrapped as a collection.
			if (value is string)
			{
				return value;
			}
			if (value is IEnumerable)
			{
				return new ViewModelCollection(this, (IEnumerable)value);
			}
			if (value != null)
			{
				return CreateInstance(value);
			}
			return null;
		}

		object CreateInstance(object value)
		{
			// The factory receives the template that was found, or null, together with the model
			// type. If it returns null, the value is returned unchanged.
			Type template = FindTemplateOrDefault(value.GetType());
			if (template != null)
			{
				IUnityContainer child = container.CreateChildContainer();

				// The model is registered under the type declared in the template's attribute,
				// found here or up the owner chain, so the template's constructor parameter of
				// that type receives it. A template with no such mapping gets the value's runtime
				// type instead.
				var type = FindModelType(template);
				if (type == null)
				{
					type = value.GetType();
				}
				child.RegisterInstance(type, value);

				return child.Resolve(template);
			}
			else
			{
				return value;
			}
		}

		Type FindModelType(Type template)
		{
			if (dictModelTemplatesReverse.ContainsKey(template))
				return dictModelTemplatesReverse[template];
			if (owner != null)
				return owner.FindModelType(template);
			return null;
		}

		protected Type FindTemplateOrDefault(Type typeModel)
		{
			return factory.GetDefaultType(FindTemplate(typeModel), typeModel);
		}

		public void Delay(Action action)
		{
			// The action is handed to the synchronization context that is current on the calling
			// thread. It runs only if this view model is still not disposed at that point;
			// otherwise it is dropped with a debug log line.
			SynchronizationContext.Current.BeginInvoke(() =>
			{
				if (!IsDisposed)
				{
					log.DebugPrefix("Delayed", this.GetType().Name);
					action();
				}
				else
				{
					log.DebugPrefix("DelayedIgnored", this.GetType().Name);
				}
			});
		}

        static readonly ILog log = LogManager.GetLogger(typeof(ViewModel));
	}
}
