using System;
using System.Threading;
using System.Collections;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;
using Microsoft.Win32;

using NotifyHandler;
using RemoteCommand;


namespace Push
{
	/// <summary>
	/// Delegate function for reporting progress.
	/// </summary>
	public delegate void ProgressCallback(string str, int percent);

	/// <summary>
	/// Push class.
	/// </summary>
	public class Push
	{
		private const string DEFAULT_LOG_FILE_NAME = "PushLog.txt";		
		private const int	MILLISECONDS_PER_SECOND = 1000;
		private const int	WAIT_FOR_FREE_THREAD = 100;
		private PushTask	m_currTask;
		private NotifyLogClass m_log;
		private string m_scriptList;
		private string m_fileList;
		private int m_maxRemoteThreads;
		private int m_machinesProcessed;
		private int m_errorCount;
		private CultureInfo  m_pushCulture = Thread.CurrentThread.CurrentUICulture;

		public static int m_threadCount;
		public delegate void ProcessMachineDelegate(RemoteCmdClass r);

		private ProgressCallback m_progCallback;
		private Push.ProgressStrType m_progStyle;
		private bool m_bCancelRequested;
		private ArrayList m_tempFiles;
		private String m_sPushErrors;
		private object m_errorLock = new object();

		/// <summary>
		/// Progress status of each machine
		/// </summary>
		public enum ProgressStatus { FAILED, PROCESSING, COMPLETED };

		/// <summary>
		/// Format of the progress string.
		/// </summary>
		public enum ProgressStrType { PERCENT_COMPLETED, MACHINES_PROCESSED };

		/// <summary>
		/// Delegate function for setting progress status of each machine
		/// </summary>
		public delegate void MachineStatusDelegate(string name, ProgressStatus status);

		public MachineStatusDelegate  m_machineStatusDelegate;

        ArrayList m_machineGroups;
        /// <summary>
		/// Constructor for Push class.  Initializes Log and
		/// sets its priority and type filters.
		/// </summary>
		public Push()
		{
			try
			{
				m_tempFiles = new ArrayList();
				m_bCancelRequested = false;
				Log = new NotifyLogClass();

				Log.INotifyHandler_set_PriorityFilter(ePQ_NOTIFY_PRIORITY.NOTIFY_PRIORITY_CRITICAL|
									   ePQ_NOTIFY_PRIORITY.NOTIFY_PRIORITY_HIGH|
									   ePQ_NOTIFY_PRIORITY.NOTIFY_PRIORITY_NORMAL);
				Log.INotifyHandler_set_TypeFilter(ePQ_NOTIFY_TYPE.NOTIFY_TYPE_ERROR|
								   ePQ_NOTIFY_TYPE.NOTIFY_TYPE_WARNING|
								   ePQ_NOTIFY_TYPE.NOTIFY_TYPE_INFO);
				
				// This default is high enough that the throttle in ProcessTask rarely waits unless
				// a caller lowers it.
				MaxRemoteThreads = 10000;
				if (m_machineGroups == null) 
				{
					m_machineGroups = new ArrayList();
				}
			}
			catch (System.Exception ex)
			{
				if (Log != null)
				{
					String strFormat = StringTable.GetString("ERR_MSG_EXCEPTION");
					String strErrorMsg = String.Format(strFormat, ex.Message);
					LogIt("Push", strErrorMsg, ePQ_NOTIFY_TYPE.NOTIFY_TYPE_ERROR);
				}
			}
		}

		/// <summary>
		/// Contstructor for Push class.
		/// </summary>
		/// <param name="currTask">Input Push Task</param>
		/// 
		public Push(PushTask currTask) : this()
		{
			try
			{
				Task = currTask;

				// An empty working directory falls back to the destination directory.
				if (Task.RemoteWorkingDir == null ||
					Task.RemoteWorkingDir.Length == 0)
				{
					Task.RemoteWorkingDir = Task.DestinationDir;
				}

				// Set log
				try
				{
					if (Task.LogFileName == null || Task.LogFileName.Length == 0)
					{
						Log.FileName = DEFAULT_LOG_FILE_NAME;
					}
					else
					{
						Log.FileName = Task.LogFileName;
					}
				}
				catch(System.NullReferenceException)
				{
					Log.FileName = DEFAULT_LOG_FILE_NAME;
				}

				try
				{
					if (Task.LogFilePath == null || Task.LogFilePath.Length == 0)
					{
						Log.FilePath = GetDefaultLogPath();
					}
					else
					{
						Log.FilePath = Task.LogFilePath;
					}
				}
				catch(System.NullReferenceException)
				{
					Log.FilePath = GetDefaultLogPath();
				}

				
			}
			catch (System.Exception ex)
			{
				String strFormat = StringTable.GetString("ERR_MSG_EXCEPTION");
				String strErrorMsg = String.Format(strFormat, ex.Message);
				LogIt("Push(param)", strErrorMsg, ePQ_NOTIFY_TYPE.NOTIFY_TYPE_ERROR);
			}
			try
			{
				// Any earlier log is kept as ".bak" and then removed, and failures are
				// ignored so a first run with no log still starts.
				String strLogFile = Path.Combine(Log.FilePath, Log.FileName);
				// Backup the old file.
				File.Copy(strLogFile, strLogFile+".bak", true);
				File.Delete(strLogFile);
			}
			catch{}
		}


		~Push()
		{

			try
			{
				// Generated config files written to TEMP are removed here when the object is
				// finalized.
				foreach (string strFile in m_tempFiles)
				{
					// Only delete local file that may contain passwords!
					if (File.Exists(strFile))
					{
						File.Delete(strFile);
					}
				}
			}
			catch{}
		}

		/// <summary>
		/// Method for Push application to call.  This method is used
		/// to push the packages.
		/// </summary>
		public void Apply()
		{
			try
			{
				// Apply may run on another thread, so the culture captured at construction is
				// restored first to keep log messages in that language.
				Thread.CurrentThread.CurrentUICulture = m_pushCulture;

				LogIt("", StringTable.GetString("MSG_PUSH_TASK_STARTED"), 
					   ePQ_NOTIFY_TYPE.NOTIFY_TYPE_INFO);
				
				ProcessTask();

				if (CancelRequested)
				{
					LogIt("", StringTable.GetString("MSG_CANCEL_REQUESTED"), 
							ePQ_NOTIFY_TYPE.NOTIFY_TYPE_INFO);
				}

				if (ErrorCount > 0)
				{
					String strFormat = StringTable.GetString("MSG_PUSH_TASK_STATS");
					String strMsg = String.Format(strFormat, ErrorCount, MachinesProcessed);
					LogIt("", strMsg,ePQ_NOTIFY_TYPE.NOTIFY_TYPE_INFO);
				}

				LogIt("", StringTable.GetString("MSG_PUSH_TASK_FINISHED"), 
					  ePQ_NOTIFY_TYPE.NOTIFY_TYPE_INFO);
			}
			catch (System.Exception ex)
			{
				String strFormat = StringTable.GetString("ERR_MSG_EXCEPTION");
				String strErrorMsg = String.Format(strFormat, ex.Message);
				LogIt("Apply", strErrorMsg, ePQ_NOTIFY_TYPE.NOTIFY_TYPE_ERROR);
			}
		}

		private void ProcessTask()
		{	
			PqConfigGenerator.ConfigGenerator oConfig = null;

			ArrayList iarStarted = new ArrayList();
			int iGroupCount = 0;

			try
			{
				if (Task.ConfigVariableFile != null && Task.ConfigVariableFile != "")
				{
					oConfig = new PqConfigGenerator.ConfigGenerator(Task.ConfigVariableFile,Task.RemoteConfigFile);
				}

				if (Progress != null)
				{
					Progress(CurrentProgressStr, CurrentProgressPercent);
				}

				CreateMachineGroups();
				iGroupCount = 0;

				// Process machines group by group.
				// Each group is created during CreateMachineGroups.
				foreach(string[] group in m_machineGroups)
				{
					// The script list is rebuilt for each group so the config-file name
					// replacement below starts from the original names each time.
					ScriptList = CreateDelimitedList(Task.PackageScripts, ';');

					// do a generate on this config file for this group.
					if (Task.ConfigVariableFile != null && Task.ConfigVariableFile != "")
					{
						// The group index makes each generated file name unique, so a group's file
						// does not overwrite another group's. For example, group 2 gets
						// "PushTask.generated.script.2.".
						string generatedFileName = "PushTask.generated.script." + iGroupCount.ToString() + ".";
						string fullGeneratedFileName = Environment.GetEnvironmentVariable("TEMP")+"\\"+ generatedFileName;

						oConfig.Generate(fullGeneratedFileName);
						m_tempFiles.Add(fullGeneratedFileName);

						// Add the new generated config file to the packages to push if the 
						// sources is set.
						if (Task.PackageSource.Length > 0)
						{
							// The list ends at its first null, so the generated file goes right after
							// the entries before it.
							int iSourceCount = Array.IndexOf(Task.PackageSource, null);
							if (iSourceCount < 0)
							{
								iSourceCount = Task.PackageSource.Length;
							}
							string[] newPackageSource = new string[iSourceCount + 1];
							Array.Copy(Task.PackageSource, newPackageSource, iSourceCount);

							Task.PackageSource = newPackageSource;
							// The generated file goes into the new last slot.
							Task.PackageSource[Task.PackageSource.Length-1] = fullGeneratedFileName;
						}

						// Need to update the script list after a generate.
						ScriptList = ScriptList.Replace(Path.GetFileNameWithoutExtension(Task.RemoteConfigFile),generatedFileName);

					}

					ArrayList packagefiles = new ArrayList();
					foreach (string packagefile in Task.PackageSource)
						packagefiles.Add(packagefile);

					// Optional files are included only when they exist next to the application
					// executable.
					foreach (string packagefile in GetAvailableOptionalFiles(Task.PackageOptionalSource))
						packagefiles.Add(packagefile);

					// Create file list out of group files.
					FileList = CreateDelimitedList((string[])packagefiles.ToArray(typeof(string)), ',');

					// Start up a thread for each machine in the group.
					foreach (string groupMachine in group)
					{
						if (CancelRequested)
						{
							break;
						}

						// Groups are padded with null when the last one is short, so null entries
						// are skipped.
						if (groupMachine != null)
						{
							RemoteCmdClass remoteMachine = new RemoteCmdClass();
							
							remoteMachine.machineName = groupMachine;
							remoteMachine.packageFiles = FileList;
							remoteMachine.executeList = ScriptList;
							remoteMachine.destinationDir = Task.DestinationDir;
							remoteMachine.remoteWorkingDir = Task.RemoteWorkingDir;
							remoteMachine.remoteResource = Task.RemoteResource;
							remoteMachine.user = Task.UserName;
							remoteMachine.password = Task.Password;
							remoteMachine.domain = Task.Domain;
							remoteMachine.useDefaultConnectContext = Task.UseDefaultContext;
							
							// The Arguments array is filled front to back, so the first null marks
							// the end of the list.
							foreach(Argument arg in Task.Arguments)
							{
								if (arg == null)
									break;
								remoteMachine.AddArgument(arg.m_sArgument, arg.m_bEncrypt);
							}

							ProcessMachineDelegate pmd = new ProcessMachineDelegate(Execute);

							// Each machine runs on a thread-pool thread through the delegate's
							// BeginInvoke, and the callback calls EndInvoke.
							IAsyncResult iar = pmd.BeginInvoke(remoteMachine, new AsyncCallback(MachineProcessedCallback),null);
							iarStarted.Add(iar);

							//Check if a thread is free.  If not wait until one is.
							while (ThreadCount == MaxRemoteThreads)
							{
								Thread.Sleep(WAIT_FOR_FREE_THREAD);
							}

							Interlocked.Increment(ref m_threadCount);

							// Wait between Machine Push
							Thread.Sleep(Task.SinglePushInterval * MILLISECONDS_PER_SECOND);
						}
					}

					if (CancelRequested)
					{
						break;
					}

					// Wait for thread to finish before
					// moving to the next group.
					Thread.Sleep(Task.GroupPushInterval);
					iGroupCount++;
				}

				// Every started machine is waited for, in one-second slices, so the task ends
				// after all of them.
				foreach (IAsyncResult iarMachine in iarStarted)
				{
					while (iarMachine.IsCompleted == false) 
					{
						iarMachine.AsyncWaitHandle.WaitOne(MILLISECONDS_PER_SECOND, false);
					}
				}

			}
			catch (System.Exception ex)
			{
				String strFormat = StringTable.GetString("ERR_MSG_EXCEPTION");
				String strErrorMsg = String.Format(strFormat, ex.Message);
				LogIt("ProcessTask", strErrorMsg, ePQ_NOTIFY_TYPE.NOTIFY_TYPE_ERROR);
			}
		}

		private void MachineProcessedCallback(System.IAsyncResult iar)
		{
			ProcessMachineDelegate pmd = 
				(ProcessMachineDelegate)((System.Runtime.Remoting.Messaging.AsyncResult)iar).AsyncDelegate;
			// Calling EndInvoke frees the async call's resources and finishes the
			// BeginInvoke/EndInvoke pair.
			pmd.EndInvoke(iar);

			if(Progress != null)
			{
				Progress(CurrentProgressStr, CurrentProgressPercent);
			}
		}

		private void Execute(RemoteCmdClass r)
		{
			bool bPackageDeleted = false;
			
			try
			{
				UpdateMachineStatus(r.machineName, ProgressStatus.PROCESSING);

				r.Connect(r.remoteResource);
		
				r.PushPackage();
                r.ExecutePackage();
		
				//Log success in message
				string message = string.Format("{0} -- {1}", r.machineName, StringTable.GetString("MSG_PACKAGE_EXECUTED_SUCCESSFULLY"));
				LogIt("", message, ePQ_NOTIFY_TYPE.NOTIFY_TYPE_INFO);

				UpdateMachineStatus(r.machineName, Push.ProgressStatus.COMPLETED);

				r.DeletePackage();
				bPackageDeleted = true;

				// Reboot only when all goes well with push
				if (Task.RebootOnFinish && ErrorCount == 0)
				{
					r.Reboot(Task.RebootTimeout, Task.RebootMessage);
				}

				r.Disconnect(true);
			}
			catch (System.Exception ex)
			{
				String strFormat = StringTable.GetString("ERR_MSG_EXCEPTION");
				String strErrorMsg = String.Format("{0}, {1}", r.machineName, String.Format(strFormat, ex.Message));
				LogIt("Execute", strErrorMsg, ePQ_NOTIFY_TYPE.NOTIFY_TYPE_ERROR);

				UpdateMachineStatus(r.machineName, ProgressStatus.FAILED);

				// The package is deleted only if the failure happened before the normal delete
				// completed.
				if (bPackageDeleted == false)
				{
					try
					{
						r.DeletePackage();
					}
					catch{}
				}

				r.Disconnect(true);
			}
			finally
			{
				// This runs whether the machine succeeded or failed, so progress still advances
				// when a machine fails.
				Interlocked.Increment(ref m_machinesProcessed);
				Interlocked.Decrement(ref m_threadCount);

				if (Progress != null)
				{
					Progress(CurrentProgressStr, CurrentProgressPercent);
				}
			}
		}

		private string CreateDelimitedList(string[] strArr, char cDelimiter)
		{
			StringBuilder strBld;
			try
			{
				strBld = new StringBuilder(strArr.Length + 
					(cDelimiter*strArr.Length));
				foreach(string str in strArr)
				{
					// Input stops at the first null, so in a fixed-size array with empty slots
					// only the filled leading entries are joined.
					if (str == null)
						break;
					strBld.Append(str + cDelimiter);
				}
				if (strBld.Length > 0)
				{
					// Removes the trailing delimiter. For example, {"a","b"} builds "a;b;" and
					// returns "a;b".
					return(strBld.Remove(strBld.Length - 1, 1).ToString());
				}
				else
				{
					return("");
				}

			}
			catch (System.Exception ex)
			{
				String strFormat = StringTable.GetString("ERR_MSG_EXCEPTION");
				String strErrorMsg = String.Format(strFormat, ex.Message);
				LogIt("CreateDelimitedList", strErrorMsg, ePQ_NOTIFY_TYPE.NOTIFY_TYPE_ERROR);
				return(String.Empty);
			}
		}

        private void CreateMachineGroups()
		{
			try
			{
				int count = 0;	
				while (count < Task.DestinationMachines.Length)
				{
					string[] group;
					// A GroupSize of 0 puts all machines into a single group.
					if (Task.GroupSize == 0)
					{
						group = new string[Task.DestinationMachines.Length];
						Task.DestinationMachines.CopyTo(group, 0);
						count = Task.DestinationMachines.Length;
					}
					else
					{
						// With 5 machines and GroupSize 2, this makes groups {m1,m2}, {m3,m4} and
						// {m5,null}.
						group = new string[Task.GroupSize];
						
						for (int i = 0; i < Task.GroupSize && count < Task.DestinationMachines.Length; i++)
							group[i] = Task.DestinationMachines[count++];
					}
					m_machineGroups.Add(group);
				}
			}
			catch (System.Exception ex)
			{
				String strFormat = StringTable.GetString("ERR_MSG_EXCEPTION");
				String strErrorMsg = String.Format(strFormat, ex.Message);
				LogIt("CreateMachineGroups", strErrorMsg, ePQ_NOTIFY_TYPE.NOTIFY_TYPE_ERROR);
			}
		}

		/// <summary>
		/// Output to interop.Notify lib.
		/// </summary>
		/// <param name="src">Source</param>
		/// <param name="msg">Input message to log.</param>
		/// <param name="type">Message type</param>
		public void LogIt(string src, string msg, NotifyHandler.ePQ_NOTIFY_TYPE type)
		{
			try
			{
				if (type == ePQ_NOTIFY_TYPE.NOTIFY_TYPE_ERROR)
				{
					// Every error logged from any thread counts toward ErrorCount, under a lock
					// so that no count or message is lost.
					lock (m_errorLock)
					{
						ErrorCount++;
						if ((PushErrors != null) && (PushErrors.Length > 0))
						{
							PushErrors += Environment.NewLine;
						}
						PushErrors += msg;
					}
				}
				
				// Logging is skipped when no file name is set; the error count and PushErrors
				// above are still updated.
				if (Log.FileName.Length > 0)
				{
					Log.Notify(ToString(), type, 
						ePQ_NOTIFY_PRIORITY.NOTIFY_PRIORITY_NORMAL, 
						0, msg, src, System.DateTime.Now);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Cancel the transfer and job command.
		/// </summary>
		public void Cancel()
		{
			CancelRequested = true;
		}

		/// <summary>
		/// Set the status of the machine name
		/// </summary>
		/// <param name="name">machine name</param>
		/// <param name="status">Status of machine</param>
		public void UpdateMachineStatus(string name, ProgressStatus status)
		{
			if (m_machineStatusDelegate != null)
			{
				m_machineStatusDelegate(name, status);
			}
		}

		/// <summary>
		/// Return list of optional files that are found.
		/// </summary>
		/// <param name="optionalFiles">Optional files</param>
		/// <returns>Available files in List, with the application's folder before each</returns>
		public string[] GetAvailableOptionalFiles(string[] optionalFiles)
		{
			string pushpath = Application.StartupPath + Path.DirectorySeparatorChar;
			System.Collections.ArrayList packageList = new System.Collections.ArrayList();

			for (int i=0; i<optionalFiles.Length; i++)
			{
				if (File.Exists(pushpath + optionalFiles[i]))
				{
					packageList.Add(pushpath + optionalFiles[i]);
				}
			}

			return packageList.ToArray(typeof(string)) as string[];
		}

		public PushTask Task
		{
			get{return(m_currTask);}
			set{m_currTask = value;}
		}

		/// <summary>
		/// Maximum number of remote machines allowed to be worked with at one time.
		/// </summary>
		public int MaxRemoteThreads
		{
			get{return(m_maxRemoteThreads);}
			set{m_maxRemoteThreads = value;}
		}

		/// <summary>
		/// Notify class.
		/// </summary>
		public NotifyHandler.NotifyLogClass Log
		{
			get{return(m_log);}
			set{m_log = value;}
		}

		/// <summary>
		/// Call back for progress bar.
		/// </summary>
		public ProgressCallback Progress
		{
			get{return(m_progCallback);}
			set{m_progCallback = value;}
		}

		public Push.ProgressStrType ProgressStyle
		{
			get{return(m_progStyle);}
			set{m_progStyle = value;}
		}

		/// <summary>
		/// Percent of machines processed.
		/// This is used in the progress call back.
		/// </summary>
		public int CurrentProgressPercent
		{
			get
			{
				//Calculate percent complete.
				if (Task.DestinationMachines.Length > 0)
					return MachinesProcessed * 100 / Task.DestinationMachines.Length;
				else
					return 0;
			}
		}

		/// <summary>
		/// Output String that is passed to the Progress callback.
		/// This string will be formatted based on the value of
		/// ProgressStyle.
		/// </summary>
		public string CurrentProgressStr
		{
			get
			{
				string strMsg;
				switch (ProgressStyle)
				{
					case ProgressStrType.MACHINES_PROCESSED:
					{
						if (m_machinesProcessed < Task.DestinationMachines.Length)
						{
							strMsg = String.Format(StringTable.GetString("MSG_PROGRESS_MACHINES_PROCESSED"),MachinesProcessed, Task.DestinationMachines.Length);
						}
						else
						{
							// This treats each error as one failed machine, so a count of 5
							// processed and 1 error shows 4 succeeded.
							strMsg = String.Format(StringTable.GetString("MSG_PROGRESS_MACHINES_COMPLETED"), MachinesProcessed - ErrorCount, Task.DestinationMachines.Length);
						}
						break;
					}
					case ProgressStrType.PERCENT_COMPLETED:
					default:
					{
						int percentDone = CurrentProgressPercent;
						strMsg = String.Format(StringTable.GetString("MSG_PROGRESS_PERCENT_COMPLETED"), percentDone);
						break;
					}
				}
				return(strMsg);
			}
		}

		/// <summary>
		/// Get and set the number of Machines processed.
		/// </summary>
		public int MachinesProcessed
		{
			get
			{
				// The value is capped at the machine count, so the progress never reports over
				// 100%.
				if (m_machinesProcessed <= Task.DestinationMachines.Length){
					return(m_machinesProcessed);
				}else{
					return(Task.DestinationMachines.Length);
				}
			}
			set
			{
				m_machinesProcessed = value;
			}
		}

		/// <summary>
		/// Error count.
		/// </summary>
		public int ErrorCount
		{
			get{return(m_errorCount);}
			set{m_errorCount = value;}
		}

		public string ScriptList
		{
			get{return m_scriptList;}
			set{m_scriptList = value;}
		}

		public string FileList
		{
			get{return m_fileList;}
			set{m_fileList = value;}
		}
		
		public static int ThreadCount
		{
			get{return m_threadCount;}
			set{m_threadCount = value;}
		}

		public bool CancelRequested
		{
			get{return m_bCancelRequested;}
			set{m_bCancelRequested = value;}
		}

		/// <summary>
		/// Push Error string list.
		/// </summary>
		public string PushErrors
		{
			get{return m_sPushErrors;}
			set{m_sPushErrors = value;}
		}

		/// <summary>
		/// Set the machine status delegate.
		/// </summary>
		public MachineStatusDelegate StatusDelegate
		{
			// A set adds the handler with +=, so each assignment is added to the handlers already
			// registered rather than replacing them.
			set{m_machineStatusDelegate += value;}
		}		

		/// <summary>
		/// Retreive the default log file path.
		/// This will be used if nothing else is provided for the 
		/// log file path.
		/// </summary>
		/// <returns>Default log file path</returns>
		public string GetDefaultLogPath()
		{
			String logPath = GetConfigPath();
			// Without a registered DataDir, logs go to the current working directory.
			if(logPath != null && logPath.Length > 0)
				logPath = System.IO.Path.Combine(logPath, "Logs");
			else
				logPath = Directory.GetCurrentDirectory();

			return(logPath);
		}

		/// <summary>
		/// Retreives the Data Directory from the specified product via registry
		/// entries.
		/// </summary>
		/// <returns>The Data Directory if it can find it.</returns>
		public string GetConfigPath()
		{
			String sPath = "";
			
			Assembly a = Assembly.GetExecutingAssembly();
			AssemblyInformationalVersionAttribute v =	(AssemblyInformationalVersionAttribute)	Attribute.GetCustomAttribute(a, typeof(AssemblyInformationalVersionAttribute));
			if(v != null)
			{
				String version = v.InformationalVersion;
			
				// The registry key path is built from the product short name and the informational
				// version.
				String registryPath = 
					String.Format("{0}\\{1}\\{2}",
					@"Software\Alvovio",
					GetProductShortName(),
					version);
				
				RegistryKey appKey = Registry.LocalMachine.OpenSubKey(registryPath);
				if(appKey != null)
				{
					Object value = appKey.GetValue("DataDir");  
					if(value is string)
					{
						sPath = (string)value;
					}
				}
			}
			return sPath;
		}

		/// <summary>
		/// Returns the product's short name
		/// </summary>
		/// <returns>The product's short name</returns>
		public string GetProductShortName()
		{
			Assembly oAssembly = Assembly.GetExecutingAssembly();
			
			ProductShortName oProductShortName = (ProductShortName)Attribute.GetCustomAttribute(oAssembly, typeof(ProductShortName));
			
			if(oProductShortName != null)
			{
				return oProductShortName.ShortName;
			}

			// Returns null when the assembly has no ProductShortName attribute.
			return null;
		}
	}
}
