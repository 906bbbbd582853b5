// Stand-in for the remote-command component that pushes a package to a machine and runs it there.
// No machine is commanded: a machine is the folder named after it under the folder that the
// environment variable REMOTE_MACHINES_DIR names, and its scripts run here with /bin/sh.
// Credentials are kept, not checked, and a reboot is only written down.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace RemoteCommand
{
	/// <summary>
	/// One remote machine and the package to push to it.
	/// </summary>
	public class RemoteCmdClass
	{
		public string machineName;
		public string packageFiles;
		public string executeList;
		public string destinationDir;
		public string remoteWorkingDir;
		public string remoteResource;
		public string user;
		public string password;
		public string domain;
		public bool useDefaultConnectContext;

		private string m_arguments = "";
		private ArrayList m_pushedFiles = new ArrayList();

		/// <summary>
		/// Adds an argument that each script gets after its own words.
		/// </summary>
		public void AddArgument(string argument, bool encrypt)
		{
			m_arguments += " \"" + argument + "\"";
		}

		/// <summary>
		/// Fails when the machine's folder, or the resource's subfolder of it, does not exist.
		/// </summary>
		public void Connect(string resource)
		{
			string folder = MachinePath(resource);
			if (!Directory.Exists(folder))
			{
				throw new IOException("Cannot connect to " + folder);
			}
		}

		/// <summary>
		/// Copies each file of the comma-separated packageFiles into destinationDir on the machine.
		/// </summary>
		public void PushPackage()
		{
			string destination = MachinePath(destinationDir);
			Directory.CreateDirectory(destination);
			foreach (string file in packageFiles.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries))
			{
				string source = LocalPath(file);
				string target = Path.Combine(destination, Path.GetFileName(source));
				File.Copy(source, target, true);
				m_pushedFiles.Add(target);
			}
		}

		/// <summary>
		/// Runs each ';'-separated entry of executeList with /bin/sh in remoteWorkingDir on the
		/// machine, followed by the arguments; a non-zero exit fails with the script's output.
		/// </summary>
		public void ExecutePackage()
		{
			foreach (string script in executeList.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries))
			{
				ProcessStartInfo start = new ProcessStartInfo("/bin/sh", script + m_arguments);
				start.WorkingDirectory = MachinePath(remoteWorkingDir);
				start.UseShellExecute = false;
				start.RedirectStandardOutput = true;
				start.RedirectStandardError = true;
				using (Process process = Process.Start(start))
				{
					Task<string> error = process.StandardError.ReadToEndAsync();
					string output = process.StandardOutput.ReadToEnd() + error.Result;
					process.WaitForExit();
					if (process.ExitCode != 0)
					{
						throw new Exception(script + ": " + output.Trim());
					}
				}
			}
		}

		/// <summary>
		/// Removes the files that PushPackage copied.
		/// </summary>
		public void DeletePackage()
		{
			foreach (string file in m_pushedFiles)
			{
				File.Delete(file);
			}
			m_pushedFiles.Clear();
		}

		/// <summary>
		/// No machine restarts here: the timeout and message are written to "reboot.txt" in the
		/// machine's folder.
		/// </summary>
		public void Reboot(int timeout, string message)
		{
			File.WriteAllText(MachinePath("reboot.txt"), timeout + Environment.NewLine + message);
		}

		/// <summary>
		/// Nothing is held open, so this never fails.
		/// </summary>
		public void Disconnect(bool force)
		{
		}

		/// <summary>
		/// Path on this machine of a path on the remote machine.
		/// </summary>
		private string MachinePath(string remotePath)
		{
			string machine = Path.Combine(Environment.GetEnvironmentVariable("REMOTE_MACHINES_DIR") ?? "", machineName);
			return Path.Combine(machine, LocalPath(remotePath ?? "").TrimStart('/'));
		}

		private static string LocalPath(string path)
		{
			return path.Replace('\\', '/');
		}
	}
}
