using System;
using System.Linq;
using Newtonsoft.Json;
using RenriNex.Remoting;
using RenriNex.Remoting.Server;
using Xunit;

namespace ValreRix.Tests.Remoting
{
    public class JsonBinderTests
    {
        [Fact]
        public void RegistrierteTypenWerdenAufgelöstUnregistrierteAbgewiesen()
        {
            new AppServer(new RequestSocketServer()); // wie beim Serverstart: setzt den AssembliesProvider fürs Discovering
            var guid = Guid.NewGuid();
            var json = RemoteJsonSerializer.Serialize(new[] { new MethodCall("Click", guid, 1L, new CommandDefinition { Guid = guid }) });
            // Types are written as "Type, Assembly" in $type, which is what the binder resolves on
            // reading.
            Assert.Contains("\"$type\":\"CommandDefinition, RenriNex\"", json);

            var call = RemoteJsonSerializer.Deserialize<MethodCall[]>(json).Single();
            // The long argument comes back as long, not as a narrower number.
            Assert.Equal(("Click", guid, 1L), (call.Method, call.Guid, call.Args[0]));
            Assert.Equal(guid, Assert.IsType<CommandDefinition>(call.Args[1]).Guid);

            // Renaming the $type to a type the binder does not accept must fail, and the exception
            // message must name that type.
            var fremd = json.Replace("CommandDefinition", "InitCommand");
            Assert.Contains("InitCommand", Assert.Throws<JsonSerializationException>(() => RemoteJsonSerializer.Deserialize<MethodCall[]>(fremd)).Message);
        }
    }
}
