// Part 003: the program's start, run as a user runs it.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
	/// <summary>
	/// This collection shares its name with MiroLorTests, so xUnit runs their facts one after
	/// another, and CollectionsByName orders it before the in-process tests.
	/// </summary>
	[Collection("1 Program processes")]
	public class ValneTixTests
	{
		[Fact]
		public void StartWithProfile_ShowsSplashThenMainWindow_ClosingEndsWithZero()
		{
			// Every fact starts by refreshing the plug-in cache, so the start under test needs no
			// activation.
			Program.RefreshCache();
			Process p = Program.Start("--profile=" + Program.PROFILE);
			// the splash's profile label, then the main window (titled with the product name)
			Assert.Contains(Program.PROFILE, Program.NamesUntil(Program.Title, 60));
			long frame = Program.WaitWindow(Program.MainWindow, 60);
			Thread.Sleep(1000);
			// One second after the main window appears, no window titled Profile Name may remain;
			// the unknown-profile fact checks the same title.
			Assert.Equal(0L, Program.WaitWindow("^Profile Name$", 1));
			Program.Close(Program.WaitWindow(Program.MainWindow, 10));
			Assert.True(p.WaitForExit(30000));
			Assert.Equal(0, p.ExitCode);
		}

		[Fact]
		public void StartWithoutProfile_DialogListsProfiles_ContinueStartsAndExitEndsQuietly()
		{
			Program.RefreshCache();
			// An empty command line gives no profile, so the program asks for one.
			Process p = Program.Start("");
			long dialog = Program.WaitWindow("^Select profile$", 60);
			Assert.NotEqual(0, dialog);
			Program.Click(dialog, 227, 102); // Continue, with the first profile listed
			long frame = Program.WaitWindow(Program.MainWindow, 60);
			Thread.Sleep(1000);
			Program.Close(Program.WaitWindow(Program.MainWindow, 10));
			Assert.True(p.WaitForExit(30000));
			Assert.Equal(0, p.ExitCode);

			// A second start, ended with Exit, must still end with 0, and no main window may
			// appear within a second.
			p = Program.Start("");
			Program.Click(Program.WaitWindow("^Select profile$", 60), 308, 102); // Exit
			Assert.True(p.WaitForExit(30000));
			Assert.Equal(0, p.ExitCode);
			Assert.Equal(0L, Program.WaitWindow(Program.MainWindow, 1));
		}

		[Fact]
		public void StartWithUnknownProfile_NamesItAndEndsBeforeSplash()
		{
			Program.RefreshCache();
			Process p = Program.Start("--profile=NoSuchProfile", true);
			long message = Program.WaitWindow("^Error$", 60);
			Assert.NotEqual(0, message);
			Assert.Equal(0L, Program.WaitWindow("^Profile Name$", 1));
			Program.Close(message);
			Assert.True(p.WaitForExit(30000));
			Assert.Contains("The profile \"NoSuchProfile\" is not known", p.StandardError.ReadToEnd());
			// Even an unknown profile ends with exit code 0.
			Assert.Equal(0, p.ExitCode);
		}

		[Fact]
		public void ChangedPlugIns_RestartWithSameCommandLine()
		{
			Program.RefreshCache();
			// Appending text after the refresh makes the cache differ from the plug-ins, which
			// makes the next start restart itself.
			File.AppendAllText(Path.Combine(Program.Dir, "PlugInCache.txt"), "changed");
			Process p = Program.Start("--profile=" + Program.PROFILE + " --fast \"my subject\"");
			// The first process exits with 0, and the main window then belongs to the restarted
			// process.
			Assert.True(p.WaitForExit(60000));
			Assert.Equal(0, p.ExitCode);
			long frame = Program.WaitWindow(Program.MainWindow, 60);
			Thread.Sleep(1500);
			string stProcesses = Program.Run("pgrep", "-af " + Program.Exe);
			// pgrep -a lists full command lines; the restarted process shows the same arguments,
			// with the quoted subject as one argument without its quotes.
			Assert.Contains("--profile=DRAVEVIO --fast my subject", stProcesses);
			Program.Close(Program.WaitWindow(Program.MainWindow, 10));
			Thread.Sleep(2000);
			// Run trims its output, so an empty string means no process of the executable is left.
			Assert.Equal("", Program.Run("pgrep", "-f " + Program.Exe));
		}

		[Fact]
		public void Crash_SendPacksReportIntoOutbox_RestartsAndEndsWithOne()
		{
			Program.RefreshCache();
			string stOutbox = Path.Combine(Program.Dir, "Outbox");
			if (Directory.Exists(stOutbox)) Directory.Delete(stOutbox, true);
			// a profile that names a broken plug-in assembly: loading the cache throws on the worker thread
			string stProfile = Path.Combine(Program.Dir, "Broken.profile");
			string stDll = Path.Combine(Program.Dir, "Broken.dll");
			File.WriteAllText(stProfile, "Broken");
			File.WriteAllText(stDll, "not an assembly");
			Process p = Program.Start("--profile=" + Program.PROFILE);
			long dialog = Program.WaitWindow("^Program error$", 60);
			// Both broken files are deleted once the error dialog is up, before the Send click.
			File.Delete(stProfile);
			File.Delete(stDll);
			Assert.NotEqual(0, dialog);
			// Send, again until the dialog takes the click and goes (a click before it takes clicks is lost)
			for (int i = 0; i < 50 && Program.WaitWindow("^Program error$", 0) != 0; i++)
			{
				// Each click is followed by up to ten waits of 200 ms, so a lost click is retried
				// after about 2 seconds, at most 50 times.
				Program.Click(dialog, 329, 372);
				for (int j = 0; j < 10 && Program.WaitWindow("^Program error$", 0) != 0; j++) Thread.Sleep(200);
			}
			// The crashed process may take up to 180 seconds to pack the report, and it ends with
			// 1.
			Assert.True(p.WaitForExit(180000));
			Assert.Equal(1, p.ExitCode);
			// The outbox was deleted at the start, so exactly one report must exist somewhere
			// below it.
			string stZip = Directory.GetFiles(stOutbox, "BugReport.zip", SearchOption.AllDirectories).Single();
			using (ZipArchive zip = ZipFile.OpenRead(stZip))
				Assert.Equal(new[] { "Exception", "Screenshot.bmp", "Versions" }, zip.Entries.Select(en => en.FullName).OrderBy(n => n));
			// The message written beside the archive must name the support address.
			Assert.Contains("support@vendor.example", File.ReadAllText(Path.Combine(Path.GetDirectoryName(stZip), "message.txt")));
			// the restarted program asks for a profile; Exit ends it
			long select = Program.WaitWindow("^Select profile$", 60);
			Assert.NotEqual(0, select);
			Program.Close(select);
			// Waits up to 300 × 200 ms = 60 seconds for every process of the executable to end.
			for (int i = 0; i < 300 && Program.Run("pgrep", "-f " + Program.Exe) != ""; i++) Thread.Sleep(200);
			Assert.Equal("", Program.Run("pgrep", "-f " + Program.Exe));
		}
	}
}
