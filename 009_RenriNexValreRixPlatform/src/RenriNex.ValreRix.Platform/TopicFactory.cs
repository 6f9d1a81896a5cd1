/*
 * Builds one TopicViewModel for each remote session. For every configured assembly, Create
 * registers the types marked with GenericWorkflowDefinitionAttribute and the assembly's templates.
 * It then registers the services collected through AddService, and itself as
 * IBrowserSessionService. TopicCreated subscribers see the topic before it is wrapped in a
 * TopicRemoteRoot, whose start URL is the session's "url" argument if present, otherwise the
 * configured URL. A topic only receives the services that were added before it was created.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Platform
{
	public class TopicFactory : IRemoteRootFactory, IBrowserSessionService
	{
		private readonly RenvodorPlatform platform;
		private readonly string url;
		private readonly Assembly[] assemblies;
		/// <summary>
		/// Keyed by registration type; adding a second service under the same type throws from
		/// Dictionary.Add.
		/// </summary>
		private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public TopicFactory(IRedirector redirector, Type typeRootWorkflow, string url, params Assembly[] assemblies)
		{
			this.url = url;
			this.assemblies = assemblies;
			this.platform = new RenvodorPlatform(redirector, typeRootWorkflow, assemblies);
		}

		public event EventHandler<ValueEventArgs<TopicViewModel>> TopicCreated;
		public event EventHandler LogoutRequested;

		public RenvodorPlatform Platform => platform;
		public void AddService(object service)
		{
			// Registers under the concrete runtime type, so resolving by an interface needs the
			// two-argument overload.
			AddService(service, service.GetType());
		}

		public void AddService(object service, Type type)
		{
			services.Add(type, service);
		}

		public T Resolve<T>()
		{
			// Requires an exact key match for T and throws KeyNotFoundException otherwise.
			return (T)services[typeof(T)];
		}

		public IRemoteRoot Create(MessageQueue messageQueue, Dictionary<string, string> args)
		{
			var topic = new TopicViewModel(null, platform);
			foreach (var assembly in assemblies)
			{
				foreach (var type in assembly.GetTypes())
				{
					if (type.FindAttribute<GenericWorkflowDefinitionAttribute>() != null)
					{
						topic.RegisterType(type);
					}
				}

				topic.RegisterTemplates(assembly);
			}

			foreach (var type in services.Keys) topic.RegisterInstance(type, services[type]);
			topic.RegisterInstance<IBrowserSessionService>(this);
			TopicCreated.InvokeSafe(this, new ValueEventArgs<TopicViewModel>(topic));
			// Example: args {"url": "Suche"} starts the session at "Suche"; empty args use the
			// constructor's url.
			return new TopicRemoteRoot(topic, args.ContainsKey("url") ? args["url"] : url);
		}

		public void Logout()
		{
			LogoutRequested.InvokeSafe(this);
		}
	}
}
