// Helpers for the tests: start the program as a user does, and find, click and close its windows
// on the X display (xdotool for finding and clicking; WM_DELETE_WINDOW as a window manager sends it).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using DRAVEVIO.MiroLor;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Tests.CollectionsByName", "Tests")]

namespace Tests
{
	/// <summary>Runs the collections by name: the program's processes ("1 Program processes") come before
	/// the in-process tests, whose windows would stand in the way of the window searches.</summary>
	public class CollectionsByName : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
		{
			return collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
		}
	}

	public static class Program
	{
		public static string Dir => AppDomain.CurrentDomain.BaseDirectory;
		public static string Exe => Path.Combine(Dir, "DRAVEVIO.ValneTix.exe");
		public const string PROFILE = "DRAVEVIO";
		/// <summary>The main window's title: the product name that the branding plug-in (part 004) gives.</summary>
		public static string Title => (string)new OEMCustomizationProvider().GetValue(null, "ProductName");
		public static string MainWindow => "^" + Title + "$";

		public static Process Start(string stArgs, bool bRedirectError = false)
		{
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Exe + "\" " + stArgs) { UseShellExecute = false, WorkingDirectory = Dir, RedirectStandardError = bRedirectError };
			return Process.Start(psi);
		}

		/// <summary>Brings the plug-in cache up to date, so that the next start needs no activation.</summary>
		public static void RefreshCache()
		{
			Process p = Start("--profile=" + PROFILE);
			long w = WaitWindow(MainWindow, 60);
			Close(w);
			if (!p.WaitForExit(30000)) p.Kill();
			// after an activation the window belongs to the restarted process: wait until it is gone
			for (int i = 0; i < 150 && WaitWindow(MainWindow, 0) != 0; i++) Thread.Sleep(200);
		}

		public static string Run(string stFile, string stArgs)
		{
			ProcessStartInfo psi = new ProcessStartInfo(stFile, stArgs) { UseShellExecute = false, RedirectStandardOutput = true };
			using (Process p = Process.Start(psi))
			{
				string stOut = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return stOut.Trim();
			}
		}

		/// <summary>The first window whose name matches, or 0 once the seconds have passed.</summary>
		public static long WaitWindow(string stNamePattern, int nSeconds)
		{
			DateTime end = DateTime.Now.AddSeconds(nSeconds);
			do
			{
				string stOut = Run("xdotool", "search --name \"" + stNamePattern + "\"");
				if (stOut.Length > 0) return long.Parse(stOut.Split('\n')[0]);
				Thread.Sleep(200);
			} while (DateTime.Now < end);
			return 0;
		}

		/// <summary>The names of all windows seen, looking again and again (quick enough for the splash screen) until one is named stName.</summary>
		public static HashSet<string> NamesUntil(string stName, int nSeconds)
		{
			HashSet<string> names = new HashSet<string>();
			IntPtr display = OpenDisplay();
			DateTime end = DateTime.Now.AddSeconds(nSeconds);
			while (!names.Contains(stName) && DateTime.Now < end)
			{
				XGrabServer(display); // no window goes away while the tree is read
				AddNames(display, XDefaultRootWindow(display), names);
				XUngrabServer(display);
				XFlush(display);
				Thread.Sleep(5);
			}
			XCloseDisplay(display);
			return names;
		}

		static void AddNames(IntPtr display, IntPtr window, HashSet<string> names)
		{
			IntPtr name, root, parent, children;
			int n;
			if (XFetchName(display, window, out name) != 0) { names.Add(Marshal.PtrToStringAnsi(name)); XFree(name); }
			if (XQueryTree(display, window, out root, out parent, out children, out n) == 0) return;
			for (int i = 0; i < n; i++) AddNames(display, Marshal.ReadIntPtr(children, i * IntPtr.Size), names);
			if (children != IntPtr.Zero) XFree(children);
		}

		public static void Click(long window, int x, int y)
		{
			Run("xdotool", string.Format("mousemove --window {0} {1} {2} click 1", window, x, y));
		}

		[DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string stDisplay);
		[DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string stName, bool bOnlyIfExists);
		[DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr window, bool bPropagate, IntPtr mask, long[] ev);
		[DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
		[DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
		[DllImport("libX11.so.6")] static extern int XGrabServer(IntPtr display);
		[DllImport("libX11.so.6")] static extern int XUngrabServer(IntPtr display);
		[DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);
		[DllImport("libX11.so.6")] static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int n);
		[DllImport("libX11.so.6")] static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
		[DllImport("libX11.so.6")] static extern int XFree(IntPtr data);

		/// <summary>A connection to the display; one that is refused is tried again.</summary>
		static IntPtr OpenDisplay()
		{
			for (int i = 0; i < 50; i++, Thread.Sleep(100))
			{
				IntPtr display = XOpenDisplay(null);
				if (display != IntPtr.Zero) return display;
			}
			throw new InvalidOperationException("The X display refuses connections");
		}

		/// <summary>Asks the window to close, as the close button of a window manager does.</summary>
		public static void Close(long window)
		{
			IntPtr display = OpenDisplay();
			long[] ev = new long[24];
			ev[0] = 33; // ClientMessage
			ev[3] = (long)display;
			ev[4] = window;
			ev[5] = (long)XInternAtom(display, "WM_PROTOCOLS", false);
			ev[6] = 32;
			ev[7] = (long)XInternAtom(display, "WM_DELETE_WINDOW", false);
			XSendEvent(display, (IntPtr)window, false, IntPtr.Zero, ev);
			XCloseDisplay(display);
		}
	}
}
