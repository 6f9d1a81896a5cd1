namespace RenriNex.Remoting.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Repository auf dem Server.
    /// </summary>
    public class ServerRepository : IRemoteObject, IBatchable
    {
        /// <summary>
        /// Alle diskreten Werttypen die vom Remoting unterstützt werden.
        /// </summary>
        private static readonly IEnumerable<Type> typesValue = Discoverer.Discover<IValueDefinition>();
        private readonly object proxy;
        /// <summary>
        /// Values are held weakly, so registration alone does not keep a remote object alive.
        /// </summary>
        private readonly ValueWeakDictionary<string, IRemoteObject> objects = new ValueWeakDictionary<string, IRemoteObject>();
        private readonly ITransmitter transmitter;
        private readonly ServerItemFactory itemFactory;
        /// <summary>
        /// Maps target objects to their ServerItem by reference identity without keeping the
        /// targets alive.
        /// </summary>
        private readonly ConditionalWeakTable<object, ServerReference> dict = new ConditionalWeakTable<object, ServerReference>();
        private readonly Stack<ServerReferenceSlot> frameSlotStack = new Stack<ServerReferenceSlot>();
        private readonly MessageQueue messageQueue;
        private readonly ServerItem rootItem;
        /// <summary>
        /// Guarded by a lock. AddFinalizedGuid fills it and EndBatch drains it.
        /// </summary>
        private readonly List<Guid> finalizedGuids = new List<Guid>();

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="transmitter">Transmitter</param>
        /// <param name="messageQueue">Message-Queue</param>
        /// <param name="root">Root</param>
        public ServerRepository(ITransmitter transmitter, MessageQueue messageQueue, object root)
        {
            // transmitter is assigned before the proxy is built around this instance.
            this.transmitter = transmitter;
            this.proxy = new RemoteProxy(this, this);

            // Registers itself under its own Guid, so calls addressed to the repository resolve
            // like any other remote object.
            this.Add(this);
            this.messageQueue = messageQueue;
            this.itemFactory = new ServerItemFactory(this);
            // The bottom slot is pushed before the root item is created and filled afterwards. It
            // stays beneath every slot from PushFrameSlot, so pushes and pops must stay balanced
            // above it.
            var slot = new ServerReferenceSlot(this);
            this.frameSlotStack.Push(slot);
            this.rootItem = itemFactory.Create(root, null);
            slot.Value = this.rootItem;
        }

        /// <summary>
        /// Disposed alle 
        /// </summary>
        public void Dispose()
        {
            // Values yields only objects still alive. ServerReference entries are also dropped
            // from the identity table.
            foreach (var remoteObject in this.objects.Values)
            {
                remoteObject.As<IDisposable>(disposable =>
                    {
                        disposable.Dispose();
                    });

                remoteObject.As<ServerReference>(sr =>
                    {
                        this.dict.Remove(sr.Object);
                    });
            }
        }

        /// <summary>
        /// Sollte nicht aufgerufen werden
        /// </summary>
        public Guid Guid
        {
            get
            {
                // Von auserhalb des Frameworks dürfen von diesem Objekt nur Methoden aufgerufen werden;
                // Felder oder Properties sind nicht zugänglich; Anstatt eine Exception zu planen, geben wir einen Dummy-Wert zurück
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Sollte nicht aufgerufen werden
        /// </summary>
        public object Reference 
        {
            get
            {
                // Von auserhalb des Frameworks dürfen von diesem Objekt nur Methoden aufgerufen werden;
                // Felder oder Properties sind nicht zugänglich; Anstatt eine Exception zu planen, geben wir einen Dummy-Wert zurück
                return this;
            }
        }

        /// <summary>
        /// Sollte nicht aufgerufen werden
        /// </summary>
        public object Object
        {
            get
            {
                // Von auserhalb des Frameworks dürfen von diesem Objekt nur Methoden aufgerufen werden;
                // Felder oder Properties sind nicht zugänglich; Anstatt eine Exception zu planen, geben wir einen Dummy-Wert zurück
                return this;
            }
        }

        /// <summary>
        /// "Proxy-Wrapper" auf dem Server verwendet um nur die "Remoting-Interfaces" anzubieten
        /// </summary>
        public object Proxy
        {
            get
            {
                return this.proxy;
            }
        }

        /// <summary>
        /// Message-Queue
        /// </summary>
        public MessageQueue MessageQueue
        {
            get
            {
                return this.messageQueue;
            }
        }

        /// <summary>
        /// Root des ServerItems
        /// </summary>
        public ServerItem RootItem 
        {
            get
            {
                return this.rootItem;
            }
        }

        /// <summary>
        /// Liste von Remote-Objekten
        /// </summary>
        public IEnumerable<IRemoteObject> RemoteObjects
        {
            get
            {
                return this.objects.Values;
            }
        }

        /// <summary>
        /// Registriert das Remote-Object
        /// </summary>
        /// <param name="obj">Remote-Objekt</param>
        public void Add(IRemoteObject obj)
        {
            // Keyed by the Guid's string form. A second object with the same Guid throws
            // ArgumentException.
            this.objects.Add(obj.Guid.ToString(), obj);
        }

        /// <summary>
        /// Entfernt das Remote-Object aus der Registrierung
        /// </summary>
        /// <param name="obj">Remote-Objekt</param>
        public void Remove(IRemoteObject obj)
        {
            // Removing an unknown Guid does nothing.
            this.objects.Remove(obj.Guid.ToString());
        }

        /// <summary>
        /// Sucht ein Remote-Objekt
        /// </summary>
        /// <param name="guid">Remote-Guid</param>
        /// <param name="remoteObject">Gefundenes Remote-Objekt</param>
        /// <returns>War die Suche erfolgreich?</returns>
        public bool TryGetValue(Guid guid, out IRemoteObject remoteObject)
        {
            return this.objects.TryGetValue(guid.ToString(), out remoteObject);
        }

        /// <summary>
        /// Enthält ein Remote-Objekt
        /// </summary>
        /// <param name="guid">Remote-Guid</param>
        /// <returns>Ist sie enthalten?</returns>
        public bool Contains(Guid guid)
        {
            IRemoteObject remoteObject;
            return this.objects.TryGetValue(guid.ToString(), out remoteObject);
        }

        /// <summary>
        /// Indexer für Remote-Guid
        /// </summary>
        /// <param name="guid">Remote-Guid</param>
        /// <returns>Remote-Objekt falls vorhanden sonst exception</returns>
        public IRemoteObject this[Guid guid]
        {
            get
            {
                IRemoteObject remoteObject;
                if (this.objects.TryGetValue(guid.ToString(), out remoteObject))
                {
                    return remoteObject;
                }

                // Missing and already collected objects both throw.
                throw new KeyNotFoundException();
            }
        }

        /// <summary>
        /// Erzeugt eine Wert-Definition für einen bestimmten Werttypen
        /// </summary>
        /// <param name="value">Wert</param>
        /// <param name="type">Typ</param>
        /// <returns>Wert-Definition</returns>
        public IValueDefinition GetValueDefinition(object value, Type type)
        {
            // An untyped null has no value definition and ends up as ServerNull in
            // GetDefinitionProvider.
            if (type == typeof(object) && value == null)
            {
                return null;
            }

            // Each discovered type must have a public static CreateDefinition(object, Type). They
            // are asked in discovery order and the first non-null answer wins. Null means no
            // definition accepts the value.
            return typesValue
                .Select(typeValue => (IValueDefinition)typeValue.GetMethod("CreateDefinition", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { value, type }))
                .FirstOrDefault(def => def != null);
        }

        /// <summary>
        /// Transmitiert den Methodenaufruf
        /// </summary>
        /// <param name="methodCall">Methodenaufruf</param>
        internal void Send(MethodCall methodCall)
        {
            transmitter.Transmit(methodCall);
        }

        /// <summary>
        /// Liefert einen Provider vom Typ <see cref="ServerValue"/> oder <see cref="ServerReference"/>.
        /// </summary>
        /// <param name="value">Wert</param>
        /// <param name="type">Typ</param>
        /// <param name="hint">Remoting-Hint</param>
        /// <returns>Provider vom Typ <see cref="ServerValue"/> oder <see cref="ServerReference"/></returns>
        public IDefinitionProvider GetDefinitionProvider(object value, Type type, FetchingHint hint = null)
        {
            // Value definitions are tried first, so a null typed as something other than object
            // becomes ServerNull only if no definition accepts it.
            var valueDefinition = this.GetValueDefinition(value, type);
            if (valueDefinition != null)
            {
                return new ServerValue(valueDefinition);
            }

            if (value == null)
            {
                return new ServerNull();
            }

            // Everything else is passed by reference.
            return this.GetServerReference(value, hint);
        }

        /// <summary>
        /// Registriert ein Server-Objekt.
        /// </summary>
        /// <param name="obj">ServerObjekt</param>
        internal void RegisterObject(ServerReference obj)
        {
            // Only ServerItem instances are indexed. ConditionalWeakTable.Add throws if the object
            // is already registered.
            if (obj is ServerItem)
            {
                this.dict.Add(obj.Object, obj);
            }
        }

        /// <summary>
        /// Entfernt ein ServerObjekt.
        /// </summary>
        /// <param name="reference">ServerObjekt</param>
        internal void UnregisterObject(ServerReference reference)
        {
            if (reference is ServerItem)
            {
                this.dict.Remove(reference.Object);
            }
        }

        /// <summary>
        /// Sucht zu einem Objekt im "GarbadgeCollection" allowed Memory ein bestehendes ServerObjekt oder legt ein neues an.
        /// </summary>
        /// <param name="value">Objekt</param>
        /// <param name="hint">Remoting-Hint</param>
        /// <returns>ServerObjekt</returns>
        public ServerReference GetServerReference(object value, FetchingHint hint = null)
        {
            ServerReference reference;
            // Reuses the existing item for the same object reference so the object keeps one
            // identity. Otherwise the factory creates a new one.
            if (this.dict.TryGetValue(value, out reference))
            {
                return reference;
            }

            return this.itemFactory.Create(value, hint);
        }

        #region Frame-Slots

        /// <summary>
        /// Belegt einen Eintrag im aktuellen Frame
        /// </summary>
        /// <param name="serverReference">Objekt</param>
        public void PushFrameSlot(ServerReference serverReference)
        {
            this.frameSlotStack.Push(new ServerReferenceSlot(this) { Value = serverReference });
        }

        /// <summary>
        /// Entfernt einen Eintrag vom aktuellen Frame
        /// </summary>
        public void PopFrameSlot()
        {
            // The slot's value is cleared on pop.
            this.frameSlotStack.Pop().Value = null;
        }

        /// <summary>
        /// Liefert den Eintrag vom aktuellen Frame
        /// </summary>
        /// <returns>Eintrag</returns>
        public ServerReference PeekFrameSlot()
        {
            return (ServerReference)this.frameSlotStack.Peek().Value;
        }

        /// <summary>
        /// Liste aller Objekte der aktuellen Frames
        /// </summary>
        /// <returns>Liste</returns>
        public IEnumerable<ServerReference> GetFrameSlots()
        {
            // Copied to a list, ordered from the innermost slot down to the root slot.
            return this.frameSlotStack.Select(s => s.Reference).ToList();
        }

        /// <summary>
        /// Exception loggen
        /// </summary>
        /// <param name="ex">Exception</param>
        public static void LogException(Exception ex)
        {
            // Static event, so handlers see exceptions from every repository, with a null sender.
            ExceptionThrown.InvokeSafe(null, new ValueEventArgs<Exception>(ex));
        }

        /// <summary>
        /// Exception loggen
        /// </summary>
        /// <param name="ex">Exception</param>
        public void ProcessException(Exception ex)
        {
            LogException(ex);
        }
        #endregion

        private string BuildExMessage(Exception ex)
        {
            if (ex == null)
            {
                return "";
            }

            string outer = string.Format("{0}\n{1}", ex.Message, ex.StackTrace);
            return string.Format("{0}\n---------------------\n{1}", outer, this.BuildExMessage(ex.InnerException));
        }

        #region Event ExceptionThrown
        
        /// <summary>
        /// Fehler wurde registriert
        /// </summary>
        public static event EventHandler<ValueEventArgs<Exception>> ExceptionThrown;
        #endregion

        #region IBatchable Members

        /// <summary>
        /// Batch-Methodenaufrufe starten
        /// </summary>
        void IBatchable.BeginBatch()
        {
        }

        /// <summary>
        /// Batch-Methodenaufrufe beenden
        /// </summary>
        void IBatchable.EndBatch()
        {
            Guid[] tempFinalizedGuids;
            lock (this.finalizedGuids)
            {
                // Copied and cleared under the lock. The Finalize calls are made outside it, so
                // AddFinalizedGuid is not blocked meanwhile.
                tempFinalizedGuids = this.finalizedGuids.ToArray();
                this.finalizedGuids.Clear();
            }

            // Makes one Finalize call per guid through the dynamic proxy, passing the guid as a
            // string.
            foreach (var guid in tempFinalizedGuids)
            {
                ((dynamic)this.Proxy).Finalize(guid.ToString());
            }
        }
        #endregion

        internal void AddFinalizedGuid(Guid guid)
        {
            // Locked because it can run concurrently with EndBatch. Guids wait here until the next
            // EndBatch.
            lock (this.finalizedGuids)
            {
                this.finalizedGuids.Add(guid);
            }
        }
    }
}
