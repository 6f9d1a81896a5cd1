/*
 * Serves one download per tab session. It looks up the "id" argument in DownloadService, sends the
 * item's JSON form, then streams its content in 4096-byte chunks and closes the session.
 */
using System;
using RenriNex.Remoting.Server;
using RenriNex.Remoting;
using System.IO;

namespace RenriNex.ValreRix.Platform
{
	public class DownloadApp : IApp
	{
		#region IApp Members

		public void CreateTabSession(ISocketServerSession session, InitCommand initCommand)
		{
			try
			{
				// If there is no id or the guid is unknown, nothing is sent and the session just
				// closes. A malformed id throws FormatException, which is caught below.
				if (initCommand.Args.ContainsKey("id"))
				{
					BinaryData binaryData = DownloadService.Instance.GetItem(new Guid(initCommand.Args["id"]));
                    if (binaryData != null)
                    {
                        var command = JsonHelper.SerializeObject(binaryData);
						session.Send(command);
						
						using (Stream stream = binaryData.GetStream())
						{
							byte[] buffer = new byte[4096];
							int count;
							while ((count = stream.Read(buffer, 0, 4096)) > 0)
							{
								if (count == 4096)
								{
									session.Send(buffer, 0, 4096);
								}
								else
								{
									// A short read is sent as an exact-size copy. For example,
									// 10000 bytes go out as 4096, 4096 and 1808.
									byte[] buf2 = new byte[count];
									Array.Copy(buffer, buf2, count);
									session.Send(buf2, 0, buf2.Length);
								}
							}
						}
					}
				}
			}
			catch (FormatException)
			{ }

			// Code 1000 is the WebSocket normal-closure code.
			session.Close(1000, "");
		}

		public void CloseAll(int closeCode, string message)
		{}
		#endregion
	}
}
