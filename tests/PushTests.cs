/*
 * Drives Push.Apply end to end through the Machines helper, which makes a folder per machine, runs
 * the push and waits until every started machine has reported. Each test builds a PushTask and
 * then checks what the push left behind. It looks at files written in the machine folders (ran.txt
 * from the Record script, files.txt listings, reboot.txt), at PushLog.txt, at ErrorCount and
 * PushErrors, and at the recorded statuses and progress texts. Tests that change process-wide
 * state (registry, UI culture, the Shared folder, files beside the application) undo it in finally
 * blocks.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Push
{
	public class PushTests
	{
		/// <summary>
		/// Each run appends its arguments as one line to ran.txt, which the assertions read from
		/// the machine's own folder, so the file records which scripts ran and with what arguments.
		/// </summary>
		private const string Record = "echo \"$@\" >> ../ran.txt\n";
		private static readonly string[] Setup = { "setup.sh" };

		[Fact]
		public void Apply_RunsThePackageOnEachMachine_AndGoesOnPastOneThatCannotBeReached()
		{
			using (Machines m = new Machines("a", "b"))
			{
				// "missing" has no folder, so connecting to it fails; it sits between a and b to
				// show that b is still pushed after that failure.
				PushTask task = m.Task(Record, new[] { "setup.sh one", "setup.sh two" }, "a", "missing", "b");
				task.Arguments = new[] { new Argument("x", false) };
				Push push = m.Run(new Push(task));

				// Task arguments follow each script's own words: "setup.sh one" plus argument x
				// runs as "one x".
				Assert.Equal("one x\ntwo x\n", m.Read("machines/a/ran.txt"));
				Assert.Equal("one x\ntwo x\n", m.Read("machines/b/ran.txt"));
				// The push folder is empty again, so the pushed files are removed after the
				// scripts ran.
				Assert.Empty(Directory.GetFiles(Path.Combine(m.Root, "machines/b/push")));
				Assert.Contains("b -- Package executed successfully.", m.Read("PushLog.txt"));
				Assert.Equal(1, push.ErrorCount);
				Assert.Contains("missing", push.PushErrors);
				Assert.Equal(new[] { "a PROCESSING", "a COMPLETED" }, m.Statuses.FindAll(s => s.StartsWith("a ")));
				Assert.Equal(new[] { "missing PROCESSING", "missing FAILED" }, m.Statuses.FindAll(s => s.StartsWith("missing ")));
			}
		}

		[Fact]
		public void Apply_FailsAMachineWhoseScriptFails_AndRebootsNoneAfterAnError()
		{
			using (Machines m = new Machines("bad", "good"))
			{
				// This marker makes the script print "broken" and exit 3 on bad only; the failing
				// script's output is carried into PushErrors.
				File.WriteAllText(Path.Combine(m.Root, "machines/bad/fail"), "");
				PushTask task = m.Task("if [ -e ../fail ]; then echo broken; exit 3; fi\n" + Record, Setup, "bad", "good");
				task.SinglePushInterval = 1;
				task.RebootOnFinish = true;
				Push push = m.Run(new Push(task));

				// The exact order relies on the one-second interval keeping bad's processing ahead
				// of good's start.
				Assert.Equal(new[] { "bad PROCESSING", "bad FAILED", "good PROCESSING", "good COMPLETED" }, m.Statuses);
				Assert.Contains("broken", push.PushErrors);
				Assert.Empty(Directory.GetFiles(Path.Combine(m.Root, "machines/bad/push")));
				Assert.NotNull(m.Read("machines/good/ran.txt"));
				// RebootOnFinish is set, but one machine failed, so no machine, not even the good
				// one, gets reboot.txt.
				Assert.Null(m.Read("machines/good/reboot.txt"));
				Assert.Contains("1 error(s) with 2 machine(s) processed.", m.Read("PushLog.txt"));
			}
		}

		[Fact]
		public void Apply_StopsEachListAtItsFirstNull()
		{
			using (Machines m = new Machines("a"))
			{
				File.WriteAllText(Path.Combine(m.Root, "extra.txt"), "");
				// Every list here holds a null in the middle: only the entries before it count, so
				// "two", extra.txt and y never reach the machine.
				PushTask task = m.Task(Record + "ls > ../files.txt\n", new[] { "setup.sh one", null, "setup.sh two" }, "a");
				task.PackageSource = new[] { task.PackageSource[0], null, Path.Combine(m.Root, "extra.txt") };
				task.Arguments = new[] { new Argument("x", false), null, new Argument("y", false) };
				File.WriteAllText(Path.Combine(m.Root, "settings"), "");
				task.ConfigVariableFile = task.RemoteConfigFile = Path.Combine(m.Root, "settings");
				m.Run(new Push(task));

				Assert.Equal("one x\n", m.Read("machines/a/ran.txt"));
				// The listing holds the generated config file of group 0 and setup.sh, and no
				// extra.txt.
				Assert.Equal("PushTask.generated.script.0.\nsetup.sh\n", m.Read("machines/a/files.txt"));
			}
		}

		[Fact]
		public void Apply_WaitsForEveryMachineItStarted()
		{
			using (Machines m = new Machines("slow", "fast"))
			{
				File.WriteAllText(Path.Combine(m.Root, "machines/slow/fail"), "");
				// The slow machine fails only after two seconds, yet the summary must count it, so
				// the summary is written after that machine ends.
				m.Run(new Push(m.Task("if [ -e ../fail ]; then sleep 2; exit 3; fi\n", Setup, "slow", "fast")));

				Assert.Contains("1 error(s) with 2 machine(s) processed.", m.Read("PushLog.txt"));
			}
		}

		[Fact]
		public void Apply_StartsMachinesAtTheSinglePushInterval()
		{
			using (Machines m = new Machines("a", "b", "c"))
			{
				PushTask task = m.Task(Record, Setup, "a", "b", "c");
				task.GroupSize = 2;
				task.SinglePushInterval = 1;
				Stopwatch watch = Stopwatch.StartNew();
				Push push = m.Run(new Push(task));

				// With three machines one second apart, the run takes about three seconds even
				// though GroupSize is 2.
				Assert.True(watch.ElapsedMilliseconds >= 2900);
				Assert.Equal(0, push.ErrorCount);
				Assert.Equal(3, m.Statuses.FindAll(s => s.EndsWith("COMPLETED")).Count);
			}
		}

		[Theory]
		[InlineData(0, "0 0 0")]
		[InlineData(2, "0 0 1 1")]
		[InlineData(2, "0 0 1")]
		public void Apply_GeneratesTheConfigFileForEachGroup_AndRemovesItWhenFinalized(int groupSize, string groups)
		{
			// Each word is the expected group of one machine: "0 0 1" means three machines a, b
			// and c, where c forms group 1.
			string[] group = groups.Split(' ');
			string[] names = new[] { "a", "b", "c", "d" };
			Array.Resize(ref names, group.Length);
			using (Machines m = new Machines(names))
			{
				File.WriteAllText(Path.Combine(m.Root, "variables.txt"), "HOST=example\nPORT=81\n");
				File.WriteAllText(Path.Combine(m.Root, "settings"), "%HOST%:%PORT%");
				// The word "settings" in the script line names the config file; name.txt shows it
				// is replaced by the generated file of the machine's group.
				PushTask task = m.Task("cp \"$1\" ../config.txt; echo \"$1\" > ../name.txt", new[] { "setup.sh settings" }, names);
				task.ConfigVariableFile = Path.Combine(m.Root, "variables.txt");
				task.RemoteConfigFile = Path.Combine(m.Root, "settings");
				task.GroupSize = groupSize;
				RunAndFinalize(m, task);

				for (int i = 0; i < names.Length; i++)
				{
					Assert.Equal("example:81", m.Read("machines/" + names[i] + "/config.txt"));
					Assert.Equal("PushTask.generated.script." + group[i] + ".\n", m.Read("machines/" + names[i] + "/name.txt"));
				}
				// The generated file in TEMP is gone once the finalizers have run.
				Assert.Null(m.Read("PushTask.generated.script.0."));
			}
		}

		private static void RunAndFinalize(Machines m, PushTask task)
		{
			// The push runs on a thread of its own, so that no stack holds the Push object after it.
			Thread thread = new Thread(delegate() { m.Run(new Push(task)); });
			thread.Start();
			thread.Join();
			// The generated file still exists after the push ended, and only the collection below
			// removes it.
			Assert.NotNull(m.Read("PushTask.generated.script.0."));
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		[Fact]
		public void Apply_PushesOptionalFilesThatExistBesideTheApplication()
		{
			using (Machines m = new Machines("a"))
			{
				// The random part of Root keeps this name unique; "absent.txt" does not exist and
				// is simply not pushed.
				string optional = "optional." + Path.GetFileName(m.Root);
				File.WriteAllText(Path.Combine(Application.StartupPath, optional), "");
				try
				{
					PushTask task = m.Task("ls > ../files.txt", Setup, "a");
					task.PackageOptionalSource = new[] { optional, "absent.txt" };
					m.Run(new Push(task));

					Assert.Equal(optional + "\nsetup.sh\n", m.Read("machines/a/files.txt"));
				}
				finally
				{
					File.Delete(Path.Combine(Application.StartupPath, optional));
				}
			}
		}

		[Theory]
		[InlineData(Push.ProgressStrType.PERCENT_COMPLETED, "0% completed", "100% completed")]
		[InlineData(Push.ProgressStrType.MACHINES_PROCESSED, "0 of 2 machines processed", "1 of 2 machines completed successfully")]
		public void Apply_ReportsProgressInItsStyle(Push.ProgressStrType style, string first, string last)
		{
			using (Machines m = new Machines("a"))
			{
				// The second machine cannot be reached, so the final machines text reports 1 of 2
				// completed successfully.
				Push push = new Push(m.Task(Record, Setup, "a", "missing"));
				push.ProgressStyle = style;
				m.Run(push);

				Assert.Equal(first, m.ProgressTexts[0]);
				Assert.Contains(last, m.ProgressTexts);
			}
		}

		[Fact]
		public void Apply_WithNoMachines_ReportsNoneDone()
		{
			using (Machines m = new Machines())
			{
				// With no machines only the opening progress text is reported, which matches the
				// Run helper's wait condition 1 + 2 × 0 = 1.
				Push push = m.Run(new Push(m.Task(Record, Setup)));

				Assert.Equal(0, push.ErrorCount);
				Assert.Equal(new[] { "0% completed" }, m.ProgressTexts);
			}
		}

		[Fact]
		public void Apply_LogsToDataDirLogsFromTheRegistry_KeepingTheEarlierLogAsBak()
		{
			// The registry key is named after the assembly's informational version, and its
			// DataDir points at Root.
			string version = ((AssemblyInformationalVersionAttribute)Attribute.GetCustomAttribute(
				typeof(Push).Assembly, typeof(AssemblyInformationalVersionAttribute))).InformationalVersion;
			using (Machines m = new Machines("a"))
			{
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Alvovio\Push\" + version))
				{
					key.SetValue("DataDir", m.Root);
				}
				try
				{
					PushTask task = m.Task(Record, Setup, "a");
					task.LogFilePath = null;
					// A null LogFilePath makes the log go to DataDir/Logs; the second run turns
					// the first log into PushLog.txt.bak, so the new log holds exactly one start
					// message.
					m.Run(new Push(task));
					m.Run(new Push(task));
				}
				finally
				{
					Registry.LocalMachine.DeleteSubKeyTree(@"Software\Alvovio");
				}

				Assert.Contains("Push task finished.", m.Read("Logs/PushLog.txt.bak"));
				Assert.Single(Regex.Matches(m.Read("Logs/PushLog.txt"), "Push task started."));
			}
		}

		[Fact]
		public void GetDefaultLogPath_WithoutDataDir_IsTheCurrentFolder()
		{
			// Without a DataDir value, which the registry test deletes afterwards, the default log
			// path is the current folder.
			Assert.Equal(Directory.GetCurrentDirectory(), new Push().GetDefaultLogPath());
		}

		[Fact]
		public void Cancel_StopsStartingMachines()
		{
			using (Machines m = new Machines("a", "b"))
			{
				PushTask task = m.Task(Record, Setup, "a", "b");
				task.SinglePushInterval = 1;
				Push push = new Push(task);
				// A cancel made while a is processed must keep b, which would start one second
				// later, from running.
				push.StatusDelegate = delegate(string name, Push.ProgressStatus status) { push.Cancel(); };
				m.Run(push);

				Assert.NotNull(m.Read("machines/a/ran.txt"));
				Assert.Null(m.Read("machines/b/ran.txt"));
				Assert.Contains("Cancel was requested.", m.Read("PushLog.txt"));
			}
		}

		[Fact]
		public void Apply_RebootsTheMachineAfterAPushWithNoErrors()
		{
			using (Machines m = new Machines("a"))
			{
				PushTask task = m.Task(Record, Setup, "a");
				task.RebootOnFinish = true;
				task.RebootTimeout = 30;
				task.RebootMessage = "Restarting";
				m.Run(new Push(task));

				// The stored file holds the timeout, a newline and the message, so this shows the
				// task's timeout and message reach the machine.
				Assert.Equal("30\nRestarting", m.Read("machines/a/reboot.txt"));
			}
		}

		[Fact]
		public void PushTask_IsEqualByNameAndDescription()
		{
			PushTask a = new PushTask();
			a.Name = "n";
			a.Description = "d";
			PushTask b = new PushTask();
			b.Name = "n";
			b.Description = "d";
			b.DestinationMachines = new[] { "x" };
			PushTask c = new PushTask();
			c.Name = "n";
			c.Description = "other";

			// Equality and hashing use only Name and Description, so a differing
			// DestinationMachines still compares equal, and the operators accept null.
			Assert.True(a == b && a.Equals(b) && a.GetHashCode() == b.GetHashCode());
			Assert.True(a != c && !a.Equals(c) && a != null && (PushTask)null == null);
			Assert.Equal(new PushTask().GetHashCode(), new PushTask().GetHashCode());
			Assert.Equal("n", a.ToString());
		}

		[Fact]
		public void Messages_ComeFirstFromTheSharedFolder_PerUICulture()
		{
			// This path matches the "[Push.dll]/../Shared" form that ResManagerEx resolves.
			string shared = Path.Combine(Path.GetDirectoryName(typeof(Push).Assembly.Location), "..", "Shared");
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			Directory.CreateDirectory(shared);
			try
			{
				WriteResource(Path.Combine(shared, "Push.Strings.resources"), "MSG_PUSH_TASK_STARTED", "Started (shared)");
				WriteResource(Path.Combine(shared, "Push.Strings.fr.resources"), "MSG_PUSH_TASK_FINISHED", "Fini");
				// Under fr-FR, lookup goes through the fr-FR file (none), then the fr file (has
				// FINISHED), then the invariant file (has STARTED), and then the built-in strings,
				// which give "0% completed".
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
				using (Machines m = new Machines())
				{
					m.Run(new Push(m.Task(Record, Setup)));

					Assert.Contains("Started (shared)", m.Read("PushLog.txt"));
					Assert.Contains("Fini", m.Read("PushLog.txt"));
					Assert.Equal("0% completed", m.ProgressTexts[0]);
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = culture;
				Directory.Delete(shared, true);
			}
		}

		private static void WriteResource(string file, string name, string text)
		{
			// The .resources file is written when the writer is disposed, so it exists before the
			// push reads it.
			using (ResourceWriter writer = new ResourceWriter(file))
			{
				writer.AddResource(name, text);
			}
		}
	}
}
