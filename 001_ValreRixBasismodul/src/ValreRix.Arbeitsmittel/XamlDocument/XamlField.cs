/*
 * Object model that a form document is loaded into from XAML: a Document with a version,
 * definition text and a list of field controllers, each naming a binding, a name and an empty
 * text. FormatIndependentDocument maps the same root element for XmlSerializer but reads only its
 * Version attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Markup;
using System.Xml.Serialization;

namespace RenriNex.ValreRix.Basismodul.Formulare.Xaml
{
  public class FieldController
  {
    public string Binding { get; set; }
    public string Name { get; set; }
    public string EmptyText { get; set; }
  }

  public class BildField : FieldController { }
  public class BoolField : FieldController { }
  public class DateTimeField : FieldController { }
  public class TextField : FieldController { }

	[ContentProperty("ChildControllers")]
  public class Document
  {
    private readonly List<FieldController> childControllers=new List<FieldController>();

    [DefaultValue(0)]
    public int Version { get; set; }

    [DefaultValue(null)]
    public string Definition { get; set; }

    /// <summary>
    /// There is no setter, so XAML and designer serialization add children to this existing list,
    /// which is why it is marked Content.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public List<FieldController> ChildControllers { get { return childControllers; } }
  }

  [XmlRoot("Document", Namespace="http://schemas.vendor.example/documents/2009/xaml")]
  public class FormatIndependentDocument
  {
    [XmlAttribute]
    public int Version { get; set; }
  }
}
