using System.Reflection;
using RenriNex.Remoting;
using RenriNex.Remoting.Server;

// Typen dieser Assembly, die Discoverer.Discover findet: JSON-Typen, Wert-Definitionen, Server-Interfaces
[assembly: Discoverable(typeof(JsonSerializableAttribute))]
[assembly: Discoverable(typeof(IValueDefinition))]
[assembly: Discoverable(typeof(ServerInterfaceAttribute))]
