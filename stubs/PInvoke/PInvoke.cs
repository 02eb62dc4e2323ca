// Stand-in for the Windows calls the host wraps: MAPI (the mail client: an outbox folder beside the
// exe), GDI (the screen copy through Mono's System.Drawing) and the path call of kernel32.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace _3S.CoDeSys.PInvoke
{
	public enum MapiRecipClass : uint { MAPI_ORIG = 0, MAPI_TO = 1, MAPI_CC = 2, MAPI_BCC = 3 }

	[Flags]
	public enum MapiFlags : uint { MAPI_LOGON_UI = 0x1, MAPI_DIALOG = 0x8 }

	public enum TernaryRasterOperations : uint { SRCCOPY = 0x00CC0020 }

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct MapiRecipDesc
	{
		public uint ulReserved;
		public uint ulRecipClass;
		public string lpszName;
		public string lpszAddress;
		public uint ulEIDSize;
		public IntPtr lpEntryID;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct MapiFileDesc
	{
		public uint ulReserved;
		public uint flFlags;
		public uint nPosition;
		public string lpszPathName;
		public string lpszFileName;
		public IntPtr lpFileType;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct MapiMessage
	{
		public uint ulReserved;
		public string lpszSubject;
		public string lpszNoteText;
		public string lpszMessageType;
		public string lpszDateReceived;
		public string lpszConversationID;
		public uint flFlags;
		public IntPtr lpOriginator;
		public uint nRecipCount;
		public IntPtr lpRecips;
		public uint nFileCount;
		public IntPtr lpFiles;
	}

	/// <summary>The mail client: each message sent lands in a folder of its own under Outbox beside the exe.</summary>
	public static class Mapi32
	{
		public static string OutboxDirectory => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Outbox");

		public static uint MAPIInitialize(IntPtr lpMapiInit) { return 0; }

		public static void MAPIUninitialize() { }

		/// <summary>
		/// Session, window and flags are ignored (MAPI_DIALOG opens no dialog); the mail lands in a
		/// new Outbox folder, not with a mail client as in Windows MAPI.
		/// </summary>
		public static uint MAPISendMail(uint lhSession, uint ulUIParam, IntPtr lpMessage, uint flFlags, uint ulReserved)
		{
			MapiMessage msg = Marshal.PtrToStructure<MapiMessage>(lpMessage);
			string stDir = Path.Combine(OutboxDirectory, DateTime.Now.ToString("yyyyMMdd-HHmmss-") + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(stDir);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < msg.nRecipCount; i++)
			{
				MapiRecipDesc recip = Marshal.PtrToStructure<MapiRecipDesc>(msg.lpRecips + i * Marshal.SizeOf<MapiRecipDesc>());
				sb.AppendLine(string.Format("To: {0} <{1}>", recip.lpszName, recip.lpszAddress));
			}
			sb.AppendLine("Subject: " + msg.lpszSubject);
			sb.AppendLine();
			sb.AppendLine(msg.lpszNoteText);
			File.WriteAllText(Path.Combine(stDir, "message.txt"), sb.ToString());
			for (int i = 0; i < msg.nFileCount; i++)
			{
				MapiFileDesc file = Marshal.PtrToStructure<MapiFileDesc>(msg.lpFiles + i * Marshal.SizeOf<MapiFileDesc>());
				File.Copy(file.lpszPathName, Path.Combine(stDir, file.lpszFileName ?? Path.GetFileName(file.lpszPathName)));
			}
			return 0;
		}
	}

	public static class Gdi32
	{
		/// <summary>A device context of the whole screen.</summary>
		public static IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData)
		{
			Graphics screen = Graphics.FromHwnd(IntPtr.Zero);
			IntPtr hdc = screen.GetHdc();
			GC.SuppressFinalize(screen);
			return hdc;
		}

		/// <summary>Copies from the screen into the destination context (the source is always the screen here).</summary>
		public static bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop)
		{
			// hdcSrc and dwRop are ignored and the screen is always copied, where Windows BitBlt
			// reads the given source with the raster operation.
			using (Graphics g = Graphics.FromHdc(hdc))
				g.CopyFromScreen(nXSrc, nYSrc, nXDest, nYDest, new Size(nWidth, nHeight));
			return true;
		}
	}

	public static class Kernel32
	{
		public static uint GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, uint cchBuffer)
		{
			string stPath = Path.GetFullPath(lpszShortPath);
			// Too small a buffer gives 0 here, where Windows returns the size needed.
			if (stPath.Length >= cchBuffer) return 0;
			lpszLongPath.Append(stPath);
			return (uint)stPath.Length;
		}
	}
}
