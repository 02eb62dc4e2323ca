// The gateway stand-in (stubs/GHandle, for parts 002 and 009) with the messages laid out as part
// 002's DiagObjectNetX and PlcOnlineConnection build and read them.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace Tests
{
	public class GHandleTests
	{
		[DllImport("GHandle.dll")] static extern IntPtr GHndClientConnectGatewayPassword(IntPtr hWndParent, string pszProject, IntPtr pgp);
		[DllImport("GHandle.dll")] static extern uint GHndSymOpenChannelEx(IntPtr hdd, uint ulPLCAddress, IntPtr hWndNotify, uint uMsgNotify, uint ulBufferSize);
		[DllImport("GHandle.dll")] static extern uint GHndClientWrite(uint ulChannel, byte[] pbyData, uint ulSize);
		[DllImport("GHandle.dll")] static extern uint GHndClientRead(uint ulChannel, byte[] pbyData, uint ulSize);
		[DllImport("GHandle.dll")] static extern IntPtr GHndSymCloseChannel(uint ulChannel);
		[DllImport("GHandle.dll")] static extern IntPtr GHndClientDisconnectGateway();

		static byte[] Send(uint channel, uint cmd, byte[] data)
		{
			byte[] request = new byte[64 + data.Length], response = new byte[700];
			request[0] = 0x52;
			BitConverter.GetBytes(cmd).CopyTo(request, 52);
			data.CopyTo(request, 64);
			Assert.Equal((uint)request.Length, GHndClientWrite(channel, request, (uint)request.Length));
			Assert.NotEqual(0u, GHndClientRead(channel, response, (uint)response.Length));
			Assert.Equal(0u, BitConverter.ToUInt32(response, 48));
			return response;
		}

		static string Ip(byte[] r, int i) => string.Join(".", r.Skip(i).Take(4).Reverse());

		/// <summary>The scanned stations, each written as a line of the data file.</summary>
		static string[] Scan(uint channel)
		{
			Send(channel, 0x0C10, new byte[4]);
			return Enumerable.Range(0, 127).Select(_ => Send(channel, 0x0C25, new byte[0])).TakeWhile(r => BitConverter.ToUInt32(r, 52) == 0xC24)
				.Select(r => string.Join(";", Encoding.ASCII.GetString(r, 92, r[76]), Encoding.ASCII.GetString(r, 92 + r[76], r[78]), Ip(r, 64), Ip(r, 68), Ip(r, 72),
					BitConverter.ToString(r, 86, 6), BitConverter.ToUInt16(r, 80), BitConverter.ToUInt16(r, 82), BitConverter.ToUInt16(r, 84))).ToArray();
		}

		[Fact]
		public void OpenChannel_PingAnswers_ScanListsDataFile_SetNameShowsInNextScan()
		{
			string file = Path.GetTempFileName();
			string[] stations = { "io-a;PN IO device;10.0.0.5;255.255.255.0;10.0.0.1;00-30-11-00-00-0A;286;515;1", ";PN drive;0.0.0.0;0.0.0.0;0.0.0.0;00-30-11-00-00-0B;286;1027;1" };
			File.WriteAllLines(file, stations);
			Environment.SetEnvironmentVariable("GHANDLE_STATIONS", file);
			try
			{
				Assert.NotEqual(IntPtr.Zero, GHndClientConnectGatewayPassword(IntPtr.Zero, "", IntPtr.Zero));
				uint channel = GHndSymOpenChannelEx(IntPtr.Zero, 0, IntPtr.Zero, 0x3733, 0);
				Assert.NotEqual(0xFFFFFFFFu, channel);
				byte[] ping = Send(channel, 0x1E10, new byte[0]);
				Assert.True(BitConverter.ToUInt32(ping, 64) != 0 && BitConverter.ToUInt32(ping, 68) != 0);
				Assert.Equal(stations, Scan(channel));

				byte[] setName = new byte[14].Concat(Encoding.ASCII.GetBytes("drive-new")).ToArray();
				setName[0] = 9; // name length, then the block (4: name of station), the MAC address and the name
				setName[4] = 4;
				new byte[] { 0x00, 0x30, 0x11, 0x00, 0x00, 0x0B }.CopyTo(setName, 8);
				Send(channel, 0x0C0A, setName);
				Assert.Equal("drive-new" + stations[1], Scan(channel)[1]);
				Assert.Equal((IntPtr)1, GHndSymCloseChannel(channel));
				GHndClientDisconnectGateway();
			}
			finally
			{
				Environment.SetEnvironmentVariable("GHANDLE_STATIONS", null);
				File.Delete(file);
			}
		}
	}
}
