using System;
using System.ComponentModel;
using System.Linq;

namespace RenriNex.Remoting.Server
{
    /// <summary>
    /// Objekt, dessen Eigenschaften erst zur Laufzeit feststehen: jeder Name ist über den Indexer erreichbar
    /// und erscheint für TypeDescriptor (und damit für das Remoting) als Eigenschaft.
    /// </summary>
    public abstract class IndexerObject : ICustomTypeDescriptor
    {
        private readonly PropertyDescriptorCollection properties;

        protected IndexerObject(string[] propertyNames)
        {
            PropertyNames = propertyNames;
            properties = new PropertyDescriptorCollection(propertyNames.Select(name => (PropertyDescriptor)new IndexerPropertyDescriptor(name)).ToArray(), true);
        }

        public string[] PropertyNames { get; }

        public abstract object this[string propertyName] { get; set; }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => properties;
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) => properties;
        AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);
        string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);
        string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true);
        TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => null;
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;

        private class IndexerPropertyDescriptor : PropertyDescriptor
        {
            public IndexerPropertyDescriptor(string name)
                : base(name, new Attribute[0])
            {
            }

            public override Type ComponentType => typeof(IndexerObject);
            public override bool IsReadOnly => false;
            public override Type PropertyType => typeof(object);
            public override bool CanResetValue(object component) => false;
            public override object GetValue(object component) => ((IndexerObject)component)[Name];
            public override void ResetValue(object component) { }
            public override void SetValue(object component, object value) => ((IndexerObject)component)[Name] = value;
            public override bool ShouldSerializeValue(object component) => false;
        }
    }
}
