/*
 * Contract for sending messages to a registered desktop by Guid and querying registration,
 * versions, and client, module and instance states; its events report state changes and instance
 * closure with a dialog result.
 */
using System;
using RenriNex.Remoting;
using RenriNex.Remoting.Server;

namespace RenriNex.Ambassador.Platform
{
	public interface IDesktopService
	{
		event EventHandler<GuidEventArgs> StateChanged;
		event EventHandler<GuidEventArgs> InstanceStateChanged;
		event EventHandler<DialogResultEventArgs> InstanceClosed;
		void Send(Guid desktopId, DesktopMessage message);
		bool IsRegistered(Guid desktopId);
		Version GetDesktopVersion();
		Version GetModuleVersion(string moduleName);
		DesktopClientState GetClientState(Guid desktopId);
		DesktopModuleState GetModuleState(Guid desktopId, string moduleName);
		DesktopInstanceState GetInstanceState(Guid instanceId);
	}

}
