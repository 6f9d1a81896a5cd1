/*
 * Connects a remote client to a server object graph. Incoming JSON batches of method calls are
 * deserialized, matched to registered remote objects by Guid, and invoked by reflection. Outgoing
 * calls are collected into a batch, serialized to JSON and handed to TransmitRequested
 * subscribers. Each message-queue invocation is framed by BeginBatch and EndBatch through the
 * InvokeBegin and InvokeEnd handlers, and both also notify the repository's IBatchable objects.
 * Outside a batch, each call is sent on its own. Repository access goes through ThreadSafeObject,
 * and the pending call list is guarded by syncRoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace RenriNex.Remoting.Server
{
    public class ServerDispatcher : ITransmitter
    {
		/// <summary>
		/// With ThreadStatic, each thread has its own copy. The constructor sets it, so Instance
		/// returns the dispatcher last constructed on the calling thread, or null on a thread that
		/// never built one.
		/// </summary>
		[ThreadStatic]
		static ServerDispatcher instance;
						
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ServerDispatcher));
        static readonly log4net.ILog logDoTransmit = log4net.LogManager.GetLogger(typeof(ServerDispatcher).FullName + ".DoTransmit");
			
        public event EventHandler<ValueEventArgs<string>> TransmitRequested;
        public event EventHandler Disposed;

        readonly MessageQueue messageQueue;
        readonly ThreadSafeObject<ServerRepository> repository;
        readonly ReferenceDefinition rootDefinition;
        readonly object root;
		readonly bool debug = true;
        readonly object syncRoot = new object();
        bool isDisposed;
        /// <summary>
        /// Holds the pending outgoing calls of the open batch. Null means no batch is open, and
        /// Transmit then sends at once. It is only read or written under syncRoot.
        /// </summary>
        List<MethodCall> methodCalls;

		public static ServerDispatcher Instance => instance;

		public bool IsDisposed
        {
            get { lock (syncRoot) { return isDisposed; } }
        }
		
		public MessageQueue MessageQueue => messageQueue;
        public ReferenceDefinition RootDefinition => rootDefinition;
        /// <summary>
        /// CanCallMethod checks this counter: while it is above zero, methods marked
        /// IfUserReachable are refused.
        /// </summary>
        public int SuppressMessagesIfReachable { get; set; }

        public ServerDispatcher(MessageQueue messageQueue, object root)
        {
			this.messageQueue = messageQueue;
			this.root = root;
			instance = this;

            var repository = new ServerRepository(this, messageQueue, root);
            rootDefinition = repository.RootItem.GetDefinition();
            this.repository = new ThreadSafeObject<ServerRepository>(repository, messageQueue);
			
			// Each queue invocation is framed as a batch, so calls transmitted while it runs are
			// gathered and sent together at its end.
			messageQueue.InvokeBegin += (object sender, EventArgs e) =>
			{
				BeginBatch();
			};
			
			messageQueue.InvokeEnd += (object sender, EventArgs e) =>
			{
				EndBatch();
			};
			
			// Opens a batch right away, so calls made during setup are held until the first
			// InvokeEnd. BeginBatch and EndBatch must alternate, so the first of the two events
			// the queue raises after construction has to be InvokeEnd.
			BeginBatch();
        }

		/// <summary>
		/// Only marks the dispatcher disposed and raises Disposed. Repeated calls do nothing, and
		/// the queue and repository are left to Close.
		/// </summary>
		public virtual void Dispose()
        {
            lock (syncRoot)
            {
                if (!isDisposed)
                {
                    isDisposed = true;

                    Disposed.InvokeSafe(this);
                }
            }
        }

        /// <summary>
        /// A method is callable only if it carries RemoteMethodAttribute. When the attribute sets
        /// IfUserReachable (as ServerItem.SetValue does), the target must also be reachable from
        /// the current top frame slot, and SuppressMessagesIfReachable must not be above zero. The
        /// cast requires the remote object to be a ServerReference.
        /// </summary>
        public bool CanCallMethod(MethodInfo methodInfo, IRemoteObject remoteObject)
        {
            if (methodInfo.FindAttribute<RemoteMethodAttribute>() == null)
            {
                log.Warn($"Method {methodInfo.Name} is not a remote method in type {remoteObject.Reference.GetType()}");
                return false;
            }
            if (methodInfo.FindAttribute<RemoteMethodAttribute>().IfUserReachable)
            {
                if (!((ServerReference)remoteObject).IsUserReachable())
                {
                    return false;
                }
                if (SuppressMessagesIfReachable > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs through the repository wrapper (see Dispatch). A call is logged and skipped when
        /// its Guid is unknown, its method name does not exist on the target, or CanCallMethod
        /// rejects it. The remaining calls are invoked in payload order.
        /// </summary>
        protected void DoDispatch(ServerRepository rep, string s)
        {
			var methodCalls = RemoteJsonSerializer.Deserialize<IEnumerable<MethodCall>>(s);
            IRemoteObject ro;

			// Logs the request length and, grouped by method name, the calls that will be
			// attempted and the calls ignored for an unknown Guid, in the form "SetValue (3)".
			if (debug)
			{
                var validCalls = methodCalls.Where(m => rep.TryGetValue(m.Guid, out ro));

                DebugHelper.DebugPrefix(log, "RequestSize", s.Length);
                if (validCalls.Count() > 0)
                {
                    DebugHelper.DebugPrefix(log, "Request", string.Join(", ", validCalls.GroupBy(m => m.Method).Select(g => $"{g.Key} ({g.Count()})")));
                }
                var invalidCalls = methodCalls.Where(m => !rep.TryGetValue(m.Guid, out ro));
                if (invalidCalls.Count() > 0)
                {
                    DebugHelper.DebugPrefix(log, "Ignored", string.Join(", ", invalidCalls.GroupBy(m => m.Method).Select(g => $"{g.Key} ({g.Count()})")));
                }
            }

            foreach (MethodCall call in methodCalls)
            {
                    IRemoteObject ro2;
                if (rep.TryGetValue(call.Guid, out ro2))
                {
                    var obj = ro2.Reference;
                    // The method is looked up by name only, so an overloaded name makes GetMethod
                    // throw AmbiguousMatchException.
                    MethodInfo methodInfo = obj.GetType().GetMethod(call.Method);
                    if (methodInfo == null)
                    {
                        log.Warn($"Method {call.Method} does not exist in type {obj.GetType()}");
                        continue;
                    }
                    if (!CanCallMethod(methodInfo, ro2))
                    {
                        log.Warn($"Method {call.Method} not called in type {obj.GetType()}");
                        continue;
                    }
					// Adapts deserialized arguments to the parameter types. A JSON object arrives
					// as Dictionary<string, object> and becomes Dictionary<string, string> through
					// each value's ToString, with null kept as null. An array is copied element by
					// element into a new array of the parameter's element type, for example
					// object[] {"a","b"} into string[]. Everything else is passed unchanged to
					// Invoke.
					object[] args = call.Args.Select((arg, index) =>
					{
						if (methodInfo.GetParameters()[index].ParameterType == typeof(Dictionary<string, string>) && arg != null && arg.GetType() == typeof(Dictionary<string, object>))
						{
							return ((Dictionary<string, object>)arg).ToDictionary(pair => pair.Key, pair => pair.Value?.ToString());
						}
						if (methodInfo.GetParameters()[index].ParameterType.IsArray && arg != null && arg.GetType().IsArray)
						{
							Array newArr = Array.CreateInstance(methodInfo.GetParameters()[index].ParameterType.GetElementType(), ((Array)arg).Length);
							for (int i = 0; i < ((Array)arg).Length; ++i)
							{
								newArr.SetValue(((Array)arg).GetValue(i), i);
							}
							return newArr;
						}
						return arg;
					}).ToArray();
					methodInfo.Invoke(obj, args);
                }
            }
        }

        /// <summary>
        /// Serializes the batch compactly and raises TransmitRequested with the string. The debug
        /// block runs only when debug logging is enabled and does not change what is sent. It logs
        /// indented JSON, counts per method, the length, and, for SetValue calls, counts per type
        /// and property name and per first TypeDescription entry of template values.
        /// </summary>
        protected void DoTransmit(IEnumerable<MethodCall> methodCalls)
        {
            var s = RemoteJsonSerializer.Serialize(methodCalls, Newtonsoft.Json.Formatting.None);

            if (log.IsDebugEnabled)
            {
                logDoTransmit.Debug(RemoteJsonSerializer.Serialize(methodCalls, Newtonsoft.Json.Formatting.Indented));
                DebugHelper.DebugPrefix(log, "Response", string.Join(", ", methodCalls.GroupBy(m => m.Method).Select(g => $"{g.Key} ({g.Count()})")));
                DebugHelper.DebugPrefix(log, "ResponseSize", "{0} Byte", s.Length);
                foreach (var v in methodCalls.Where(m => m.Method == "SetValue").Select(m => $"{m.DeclaringType.Name}.{m.Args[0]}").GroupBy(v => v).Select(g => $"{g.Key} ({g.Count()})"))
                {
                    DebugHelper.DebugPrefix(log, "ResponseProp", v);
                }
                foreach (var v in methodCalls.Where(m => m.Method == "SetValue").Select(m => m.Args[1]).OfType<TemplateDefinition>().GroupBy(td => td.TypeDescription[0]).Select(g => $"{g.Key} ({g.Count()})"))
                {
                    DebugHelper.DebugPrefix(log, "ResponseValue", v);
                }
            }

            TransmitRequested.InvokeSafe(this, new ValueEventArgs<string>(s));
        }

        public void Dispatch(string s)
        {
            repository.Safe(rep => DoDispatch(rep, s));
        }
        /// <summary>
        /// With no open batch, the call goes out at once as a one-element batch. Inside a batch, it
        /// is appended and sent when EndBatch runs. The lock stops it from racing with EndBatch,
        /// which clears the list.
        /// </summary>
        public void Transmit(MethodCall methodCall)
        {
            lock (syncRoot)
            {
                if (methodCalls == null)
                {
                    DoTransmit(new MethodCall[] { methodCall });
                }
                else
                {
                    methodCalls.Add(methodCall);
                }
            }
        }

        /// <summary>
        /// Shutdown order: drop all queued frames, dispose the root on the queue if it is
        /// IDisposable, dispose the repository, then stop the queue. The queue is shut down last
        /// because the root disposal is itself posted to it.
        /// </summary>
        public void Close()
        {
            messageQueue.PopAllFrames();
            messageQueue.Invoke(() =>
            {
                root.As<IDisposable>(disposable =>
                {
                    disposable.Dispose();
                });
            });
            repository.SafeWait(rep => rep.Dispose());
            messageQueue.Shutdown();
        }

        /// <summary>
        /// Throws if a batch is already open, so batches never nest. The list exists before the
        /// remote objects are told to start batching.
        /// </summary>
        private void BeginBatch()
        {
            lock (syncRoot)
            {
                if (methodCalls != null)
                {
                    throw new InvalidOperationException();
                }

                methodCalls = new List<MethodCall>();
            }

            repository.SafeWait(rep =>
            {
                DebugHelper.DebugPrefix(log, "RemoteObjectsCount", rep.RemoteObjects.Count());
                foreach (var obj in rep.RemoteObjects)
                {
                    obj.As<IBatchable>(b => b.BeginBatch());
                }

            });
        }

        /// <summary>
        /// Objects end their batch while methodCalls is still non-null, so anything passed to
        /// Transmit during that step is appended to this batch.
        /// </summary>
        private void EndBatch()
        {
            repository.SafeWait(rep =>
            {
                foreach (var obj in rep.RemoteObjects)
                {
                    obj.As<IBatchable>(b => b.EndBatch());
                }
            });

            lock (syncRoot)
            {
                if (methodCalls == null)
                {
                    throw new InvalidOperationException();
                }

                // An empty batch sends nothing. Either way the list is reset to null, so later
                // Transmit calls go out immediately until the next BeginBatch.
                if (methodCalls.Count > 0)
                {
                    DoTransmit(methodCalls);
                }

                methodCalls = null;
            }
        }

        /// <summary>
        /// Deflate-compresses the BOM-less UTF-8 bytes of s and returns them as Base64. The writer
        /// and the deflate stream are closed before ToArray so that all compressed data has been
        /// flushed into memory.
        /// </summary>
        protected string Compress(string s)
        {
            using (var memory = new MemoryStream())
            {
                using (var deflate = new DeflateStream(memory, CompressionMode.Compress))
                {
                    using (var writer = new StreamWriter(deflate, new UTF8Encoding(false)))
                    {
                        writer.Write(s);
                    }
                }
                return Convert.ToBase64String(memory.ToArray());
            }
        }
    }
}
