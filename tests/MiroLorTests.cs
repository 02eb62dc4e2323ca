// Part 004: the branding plug-in, as the program's main window uses it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using DRAVEVIO.MiroLor;
using Xunit;

namespace Tests
{
	[Collection("1 Program processes")]
	public class MiroLorTests : IDisposable
	{
		Process _program;

		public void Dispose()
		{
			if (!_program.HasExited) _program.Kill();
		}

		long StartMainWindow(out HashSet<string> seenAtStart)
		{
			Program.RefreshCache();
			_program = Program.Start("--profile=" + Program.PROFILE);
			seenAtStart = Program.NamesUntil(Program.Title, 60);
			return Program.WaitWindow(Program.MainWindow, 10);
		}

		/// <summary>Help > About (a click on the Help menu, after File, Project and Online, then on its first item); returns the box once loaded, with the names of all windows.</summary>
		static long OpenAbout(long frame, out HashSet<string> names)
		{
			long about = 0;
			for (int i = 0; i < 3 && about == 0; i++)
			{
				Program.Click(frame, 218, 12);
				Thread.Sleep(500);
				Program.Run("xdotool", "key Down Return");
				about = Program.WaitWindow("^About$", 5);
			}
			names = Program.NamesUntil(File.ReadLines(Path.Combine(Program.Dir, "DravevioVersion.txt")).Last(), 10);
			Thread.Sleep(500);
			return about;
		}

		void CloseAndEnd(params long[] windows)
		{
			foreach (long window in windows) { Program.Close(window); Thread.Sleep(500); }
			Assert.True(_program.WaitForExit(30000));
			Assert.Equal(0, _program.ExitCode);
		}

		[Fact]
		public void Branding_MainWindowCarriesProductNameAndIcon()
		{
			OEMCustomizationProvider provider = new OEMCustomizationProvider();
			long frame = StartMainWindow(out HashSet<string> seen);
			Assert.NotEqual(0, frame);
			// the window's icon property: width, height, then the pixels as ARGB
			Bitmap icon = ((Icon)provider.GetValue(null, "Icon")).ToBitmap();
			IEnumerable<int> pixels = from y in Enumerable.Range(0, icon.Height) from x in Enumerable.Range(0, icon.Width) select icon.GetPixel(x, y).ToArgb();
			string stExpected = string.Join(", ", new[] { icon.Width, icon.Height }.Concat(pixels).Select(n => ((uint)n).ToString()));
			Assert.Equal("_NET_WM_ICON = " + stExpected, Program.Run("xprop", "-notype -id " + frame + " 32c _NET_WM_ICON"));
			CloseAndEnd(frame);
			// the path component is the running exe's name (the test host has no entry assembly: run it under Mono's C# shell)
			string stScript = "print(new DRAVEVIO.MiroLor.OEMCustomizationProvider().GetValue(null, \\\"ProductPathComponent\\\"))";
			string stReferences = string.Concat(new[] { "DRAVEVIO.MiroLor.dll", "HostStandIn.dll" }.Select(f => "-r:\"" + Path.Combine(Program.Dir, f) + "\" "));
			Assert.Equal("csharp", Program.Run("csharp", stReferences + "-e \"" + stScript + "\""));
		}

		[Fact]
		public void About_ShowsProfileCopyrightAndVersions_ClickOnPanelOrPictureClosesIt()
		{
			HashSet<string> versions = new HashSet<string>(File.ReadAllLines(Path.Combine(Program.Dir, "DravevioVersion.txt")));
			long frame = StartMainWindow(out HashSet<string> seen);
			Assert.Subset(seen, versions); // the splash screen's labels
			string stCopyright = typeof(_3S.CoDeSys.Host.Engine).Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
			versions.UnionWith(new[] { Program.PROFILE, stCopyright });
			foreach (Point click in new[] { new Point(400, 40), new Point(222, 140) }) // on the panel, then on the picture
			{
				long about = OpenAbout(frame, out HashSet<string> names);
				Assert.Subset(names, versions);
				Program.Click(about, click.X, click.Y);
				Thread.Sleep(1000);
				Assert.Equal(0L, Program.WaitWindow("^About$", 0));
			}
			CloseAndEnd(frame);
		}

		[Fact]
		public void DetailedVersions_LinkOpensList_ExportWritesItToChosenFile()
		{
			string stFile = Path.Combine(Program.Dir, "Export", "VersionInfo.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(stFile));
			File.Delete(stFile);
			long frame = StartMainWindow(out HashSet<string> seen);
			long about = OpenAbout(frame, out HashSet<string> names);
			Program.Click(about, 176, 412); // the link
			long detailed = Program.WaitWindow("^Detailed Version Information$", 10);
			long export = 0;
			for (int i = 0; i < 3 && export == 0; i++) // the window has its name before it is shown: a click may come too early
			{
				Program.Click(detailed, 340, 416); // Export...
				export = Program.WaitWindow("^Export version information$", 10);
			}
			Assert.NotEqual(0, export);
			Program.Run("xdotool", "type \"" + stFile + "\"");
			Program.Run("xdotool", "key Return");
			Thread.Sleep(2000);
			// the components: title, dots, version; extensions marked
			string[] components = File.ReadAllLines(stFile).SkipWhile(l => l != "-----------").Skip(2).Select(l => Regex.Replace(l, @" \.+ ", "|")).ToArray();
			Assert.Contains("DRAVEVIO Branding (ext)|1.0.0.0", components);
			Assert.Contains("Host Stand-In|1.0.0.0", components);
			CloseAndEnd(detailed, about, frame);
		}
	}
}
