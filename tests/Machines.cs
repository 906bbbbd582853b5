using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

// Push.ThreadCount is static, and the tests share TEMP, the registry and the Shared folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Push
{
	/// <summary>
	/// Machine folders in a new temporary folder that REMOTE_MACHINES_DIR and TEMP point at, and
	/// what a push to them reports; the folder is removed on Dispose.
	/// </summary>
	internal sealed class Machines : IDisposable
	{
		public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		public readonly List<string> Statuses = new List<string>();
		public readonly List<string> ProgressTexts = new List<string>();

		public Machines(params string[] names)
		{
			Directory.CreateDirectory(Root);
			foreach (string name in names)
			{
				Directory.CreateDirectory(Path.Combine(Root, "machines", name));
			}
			Environment.SetEnvironmentVariable("REMOTE_MACHINES_DIR", Path.Combine(Root, "machines"));
			Environment.SetEnvironmentVariable("TEMP", Root);
		}

		/// <summary>
		/// A task that pushes setup.sh, with the given body, to the machines and runs the scripts.
		/// </summary>
		public PushTask Task(string script, string[] scripts, params string[] machines)
		{
			File.WriteAllText(Path.Combine(Root, "setup.sh"), script);
			PushTask task = new PushTask();
			task.PackageSource = new string[] { Path.Combine(Root, "setup.sh") };
			task.PackageScripts = scripts;
			task.DestinationMachines = machines;
			task.DestinationDir = "push";
			task.LogFilePath = Root;
			return task;
		}

		/// <summary>
		/// Applies the push and waits until every machine it started has ended and reported.
		/// </summary>
		public Push Run(Push push)
		{
			push.StatusDelegate = delegate(string name, Push.ProgressStatus status) { lock (Statuses) Statuses.Add(name + " " + status); };
			push.Progress = delegate(string text, int percent) { lock (ProgressTexts) ProgressTexts.Add(text); };
			Statuses.Clear();
			ProgressTexts.Clear();
			Push.ThreadCount = 0;
			push.Apply();
			Assert.True(SpinWait.SpinUntil(delegate()
			{
				lock (Statuses) lock (ProgressTexts)
					return Push.ThreadCount == 0 && ProgressTexts.Count == 1 + 2 * Statuses.FindAll(s => s.EndsWith("PROCESSING")).Count;
			}, 30000));
			return push;
		}

		/// <summary>
		/// Text of a file under the folder, or null when there is none.
		/// </summary>
		public string Read(string path)
		{
			path = Path.Combine(Root, path);
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		public void Dispose()
		{
			Directory.Delete(Root, true);
		}
	}
}
