/*
 * Exposes one server object to the client. It tracks the properties the client fetches or
 * subscribes to, listens to PropertyChanged, and pushes new values by calling SetValue on its
 * proxy. The tracked set starts with the hint's property names plus the fetch paths found by
 * interface and attribute, and it grows through SubscribePropertyChanged. During a dispatcher
 * batch, a change only marks its property, and EndBatch sends each marked property once. Incoming
 * SetValue writes a client value while suppressing its own PropertyChanged echo.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace RenriNex.Remoting.Server
{
    public class ServerItem : ServerReference, IBatchable, IDisposable
    {
        readonly object obj;
        readonly FetchingHint hint;
        readonly ServerReferenceSlotCollection interfaceObjects;
        readonly ServerReferenceSlotCollection subDispatchers;
        readonly Dictionary<string, PropertyDescriptor> remoteProperties;
        /// <summary>
        /// Holds the properties the client tracks, keyed by name. Only these properties are pushed
        /// when they change.
        /// </summary>
        readonly Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>();
        bool isBatching;

        /// <summary>
        /// Per-property state: a slot holding the definition provider that was last sent, an
        /// echo-suppression counter, and a flag that marks the value to be sent at batch end.
        /// </summary>
        class PropertyData
        {
            readonly ServerReferenceSlot value;

            public PropertyData(ServerReference referer)
            {
                value = new ServerReferenceSlot(referer);
            }

            public int SupressPropertyChanged { get; set; }
            public bool ShouldTransmitValue { get; set; }

            public ServerReferenceSlot Value => value;
        }

        public ServerItem(ServerRepository repository, object obj, List<ServerReference> interfaceObjects, FetchingHint hintReferencing = null) : base(repository, obj)
        {
            this.obj = obj;
            this.interfaceObjects = new ServerReferenceSlotCollection(this, interfaceObjects);
            this.subDispatchers = new ServerReferenceSlotCollection(this);
            this.remoteProperties = RemoteHelper.GetRemotePropertiesDictionary(obj);
            this.hint = hintReferencing == null ? new FetchingHint() : hintReferencing;
            this.hint.Append(RemoteHelper.GetRemoteFetchPathsByInterface(obj));
            this.hint.Append(RemoteHelper.GetRemoteFetchPathsByAttribute(obj));

            // Each property the hint names is tracked from the start. A name listed twice would
            // make Add throw.
            foreach (string propName in this.hint.PropertyNames)
            {
                (this.properties).Add(propName, new PropertyData(this));
            }
            if (obj is INotifyPropertyChanged)
            {
                (obj as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(ServerItem_PropertyChanged);
            }
        }

        /// <summary>
        /// A new delegate for the same method and target compares equal, so -= removes the handler
        /// added in the constructor.
        /// </summary>
        public void Dispose()
        {
            if (obj is INotifyPropertyChanged)
            {
                (obj as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(ServerItem_PropertyChanged);
            }
        }

        /// <summary>
        /// Ignores null names, untracked properties, and changes raised while SetValue is writing
        /// that same property.
        /// </summary>
        void ServerItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != null && properties.TryGetValue(e.PropertyName, out var propertyData))
            {
                if (propertyData.SupressPropertyChanged == 0)
                {
                    SendValue(e.PropertyName);
                }
            }
        }

        public override ReferenceDefinition GetDefinition()
        {
            return new ItemDefinition
            {
                Guid = Guid,
                Type = obj.GetType(),
                Values = GetNamedValues(),
                PropertyNamesFetched = hint.PropertyNames.ToArray(),
                Interfaces = interfaceObjects.Select(io => io.GetDefinition()).ToList()
            };
        }

        /// <summary>
        /// Starts tracking a remote property and sends its current value once. Names that are
        /// unknown or already tracked do nothing.
        /// </summary>
        [RemoteMethod()]
        public void SubscribePropertyChanged(string propName)
        {
            if (remoteProperties.ContainsKey(propName) && !properties.ContainsKey(propName))
            {
                (properties).Add(propName, new PropertyData(this));

                SendValue(propName);
            }
        }

        /// <summary>
        /// The definition is either a value definition or a reference that is resolved by Guid in
        /// the repository. An unknown Guid leaves value null, so the property is set to null. After
        /// the write, the property is read back, and if the stored value differs from the written
        /// one (for example, after coercion), the property is marked for sending.
        /// </summary>
        [RemoteMethod(IfUserReachable = true)]
        public void SetValue(string propName, object definition)
        {
            if (remoteProperties.ContainsKey(propName))
            {
                if (!properties.ContainsKey(propName))
                {
                    properties.Add(propName, new PropertyData(this));
                }
                // Raised around the write so that the PropertyChanged it triggers is not echoed
                // back to the client.
                properties[propName].SupressPropertyChanged++;

				object value = null;
				try
				{
                    if (definition is IValueDefinition)
                    {
                        value = ((IValueDefinition)definition).GetValue();
                    }
                    else if (definition is ReferenceDefinition)
                    {
                        value = ((ServerItem)Repository[((ReferenceDefinition)definition).Guid]).Object;
                    }
                }
				catch (KeyNotFoundException)
				{
				}

                remoteProperties[propName].SetValue(obj, value);

                var valueFound = remoteProperties[propName].GetValue(obj);
                // Boxed DateTime values are separate objects, so they are compared with Equals.
                // The other branch compares object references.
                if (value is DateTime)
                {
                    if (!value.Equals(valueFound))
                    {
                        properties[propName].ShouldTransmitValue = true;
                    }
                }
                else
                {
                    if (value != valueFound)
                    {
                        properties[propName].ShouldTransmitValue = true;
                    }
                }

                properties[propName].SupressPropertyChanged--;
            }
        }

        /// <summary>
        /// Inside a batch, this only marks the property for EndBatch. Otherwise it sends the value
        /// at once. propName must already be tracked.
        /// </summary>
        private void SendValue(string propName)
        {
			if (isBatching)
			{
                properties[propName].ShouldTransmitValue = true;
			}
			else
			{
                ((dynamic)Proxy).SetValue(propName, GetPropertyDefinition(remoteProperties[propName]));
			}
        }

        /// <summary>
        /// Gets a definition provider for the current value, declared type and that property's
        /// hint. It stores the provider in the property's slot, replacing the previous one, and
        /// returns the provider's definition.
        /// </summary>
        private object GetPropertyDefinition(PropertyDescriptor prop)
        {
            var propName = prop.Name;
            Debug.Assert(remoteProperties.ContainsKey(propName));
            var itemDescriptor = Repository.GetDefinitionProvider(prop.GetValue(obj), prop.PropertyType, hint.GetHint(propName));
            properties[propName].Value.Value = itemDescriptor;
            return itemDescriptor.GetDefinition();
        }
        /// <summary>
        /// Maps every remote property to a definition. Fetched properties get real ones. Every
        /// other property gets a typed default: Collapsed for Visibility, null for string, the
        /// first value for an enum, a default-constructed value for other structs, and null for
        /// other reference types. For example, an unfetched int property gets the definition of 0.
        /// </summary>
        private Dictionary<string, object> GetNamedValues()
        {
            var fieldsWithHint = hint.PropertyNames;
            var fieldValues = new Dictionary<string, object>();
            foreach (var prop in remoteProperties.Values)
            {
                object def = null;
                if (fieldsWithHint.Contains(prop.Name))
                {
                    def = GetPropertyDefinition(prop);
                }
                else
                {
                    if (prop.PropertyType == typeof(Visibility))
                        def = Repository.GetValueDefinition(Visibility.Collapsed, prop.PropertyType);
                    else if (prop.PropertyType == typeof(string))
                        def = Repository.GetValueDefinition(null, prop.PropertyType);
                    else if (prop.PropertyType.IsEnum)
                        def = Repository.GetValueDefinition(Enum.GetValues(prop.PropertyType).GetValue(0), prop.PropertyType);
                    else if (prop.PropertyType.IsValueType)
                        def = Repository.GetValueDefinition(Activator.CreateInstance(prop.PropertyType), prop.PropertyType);
                    else
                        def = null;
                }
                fieldValues.Add(prop.Name, def);
            }
            return fieldValues;
        }

        /// <summary>
        /// Clears all marks at batch start, so only changes made during this batch are flushed.
        /// </summary>
        void IBatchable.BeginBatch()
        {
            isBatching = true;

			foreach (PropertyData info in properties.Values)
			{
                info.ShouldTransmitValue = false;
            }
        }

        /// <summary>
        /// Sends each marked property once, with its value at this moment, however many times it
        /// changed during the batch.
        /// </summary>
        void IBatchable.EndBatch()
        {
			foreach (string propName in properties.Keys)
			{
				if (properties[propName].ShouldTransmitValue)
				{
                    ((dynamic)Proxy).SetValue(propName, GetPropertyDefinition(remoteProperties[propName]));
				}
			}
            isBatching = false;
        }
    }
}
