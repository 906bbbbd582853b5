using System;

namespace Push
{
	/// <summary>
	/// Push task object.
	/// </summary>
	[Serializable]
	public class PushTask
	{
		private const int MAX_ARGUMENTS = 32;

		private string m_name;
		private string m_description;
		private string[] m_pkgSource;
		private string[] m_pkgOptionalSource;
		private string[] m_destMachines;
		private string[] m_pkgScripts;
		private string m_remoteConfigFile;
		private string m_configVariableFile;
		private string m_destinationDir;		
		private string m_remoteWorkingDir;
		private string m_remoteResource;
		private string m_logFilePath;
		private string m_logFileName;
        private string m_rebootMessage;
        private string m_userName;
        private string m_password;
        private string m_domain;

		private int m_groupSize;
		private int m_groupPushInterval;
		private int m_singlePushInterval;

		private bool m_rebootOnFinish;
		private int m_rebootTimeout;

		private Argument[] m_aArguments;
		private bool m_bUseDefaultContext = true;

        public PushTask()
        {
            m_rebootOnFinish = false;
            // Every array slot starts null, and consumers stop at the first null entry, so the
            // fixed length caps how many entries are used rather than being a count of them.
            m_aArguments = new Argument[MAX_ARGUMENTS];
            // Holds up to MAX_ARGUMENTS paths; code that joins these stops at the first null, so
            // later entries after a gap are ignored.
            m_pkgSource = new string[MAX_ARGUMENTS];
            m_pkgOptionalSource = new string[MAX_ARGUMENTS];
            m_pkgScripts = new string[MAX_ARGUMENTS];
        }
		~PushTask()
		{
		}

		/// <summary>
		/// Task Name
		/// </summary>
		public string Name
		{
			get{return(m_name);}
			set{m_name = value;}
		}

		/// <summary>
		/// Task Description.
		/// </summary>
		public string Description
		{
			get{return(m_description);}
			set{m_description = value;}
		}

		/// <summary>
		/// Package to send to each machine.
		/// </summary>
		public string[] PackageSource
		{
			get{return(m_pkgSource);}
			set{m_pkgSource = value;}
		}

		/// <summary>
		/// Optional package to send to each machine.
		/// </summary>
		public string[] PackageOptionalSource
		{
			get{return(m_pkgOptionalSource);}
			set{m_pkgOptionalSource = value;}
		}
		
		/// <summary>
		/// List of Machine Names to push package to.
		/// </summary>
		public string[] DestinationMachines
		{
			get{return(m_destMachines);}
			set{m_destMachines = value;}
		}

		/// <summary>
		/// List of scripts to execute.
		/// </summary>
		public string[] PackageScripts
		{
			get{return(m_pkgScripts);}
			set{m_pkgScripts = value;}
		}

		/// <summary>
		/// Remote Configuration file
		/// </summary>
		public string RemoteConfigFile
		{
			get{return(m_remoteConfigFile);}
			set{m_remoteConfigFile = value;}
		}

		/// <summary>
		/// Path for log file.
		/// </summary>
		public string LogFilePath
		{
			get{return(m_logFilePath);}
			set{m_logFilePath = value;}
		}

		/// <summary>
		/// Log file name.
		/// </summary>
		public string LogFileName
		{
			get{return(m_logFileName);}
			set{m_logFileName = value;}
		}

		/// <summary>
		/// Group size for each Push operation.
		/// </summary>
		public int GroupSize
		{
			get{return(m_groupSize);}
			set{m_groupSize = value;}
		}

		/// <summary>
		/// Time between first group push and second group push.
		/// </summary>
		public int GroupPushInterval
		{
			get{return(m_groupPushInterval);}
			set{m_groupPushInterval = value;}
		}

		/// <summary>
		/// Time between machine push within a group.
		/// </summary>
		public int SinglePushInterval
		{
			get{return(m_singlePushInterval);}
			set{m_singlePushInterval = value;}
		}

		/// <summary>
		/// Destination directory for the package.
		/// </summary>
		public string DestinationDir
		{
			get{return(m_destinationDir);}
			set{m_destinationDir = value;}
		}
		
		/// <summary>
		/// Directory to use on the remote machine.
		/// </summary>
		public string RemoteWorkingDir
		{
			get{return(m_remoteWorkingDir);}
			set{m_remoteWorkingDir = value;}
		}

		public string RemoteResource
		{
			get{return(m_remoteResource);}
			set{m_remoteResource = value;}
		}

		/// <summary>
		/// After the script(s) have executed, do a RebootOnFinish.
		/// </summary>
		public bool RebootOnFinish
		{
			get{return(m_rebootOnFinish);}
			set{m_rebootOnFinish = value;}
		}

		/// <summary>
		/// Display the following message on a RebootOnFinish.
		/// </summary>
		public string RebootMessage
		{
			get{return(m_rebootMessage);}
			set{m_rebootMessage = value;}
		}

		/// <summary>
		/// Number of seconds to stay on reboot screen.
		/// </summary>
		public int RebootTimeout
		{
			get{return(m_rebootTimeout);}
			set{m_rebootTimeout = value;}
		}

		/// <summary>
		/// Config variable file used to generate the remote config file.
		/// </summary>
		public string ConfigVariableFile
		{
			get{return(m_configVariableFile);}
			set{m_configVariableFile = value;}
		}
		public string UserName
		{
			get{return(m_userName);}
			set{m_userName = value;}
		}

		public string Password
		{
			get{return(m_password);}
			set{m_password = value;}
		}

		public Argument[] Arguments
		{
			get{return(m_aArguments);}
			set{m_aArguments = value;}
		}

		public string Domain
		{
			get{return(m_domain);}
			set{m_domain = value;}
		}

		/// <summary>
		///  Use the Default Connect Context or Not
		/// </summary>
		public bool UseDefaultContext
		{
			get{return(m_bUseDefaultContext);}
			set{m_bUseDefaultContext = value;}
		}

		/// <summary>
		/// Return a string representation of the class.
		/// </summary>
		/// <returns>Task name</returns>
		public override string ToString()
		{
			return(Name);
		}

		/// <summary>
		/// Two tasks are equal when Name and Description match, using string equality; every other
		/// setting, including machines, scripts and credentials, is ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			PushTask pt = obj as PushTask;
			// The cast to object keeps this null test from calling the overloaded == operator and
			// recursing.
			if ((object)pt == null){
				return false;
			}
			if (Name == pt.Name && Description == pt.Description){
				return true;
			}else{
				return false;
			}
		}
		
		public static bool operator == (PushTask pt1, PushTask pt2)
		{
			// Both sides null compare equal; the object cast avoids re-entering this operator.
			if ((object)pt1 == null){
				return (object)pt2 == null;
			}
			return pt1.Equals( pt2 );
		}
		
		public static bool operator != (PushTask pt1, PushTask pt2)
		{
			return !( pt1 == pt2 );			
		}
		
		public override int GetHashCode()
		{
			// When both Name and Description are null or empty, a fixed hash is returned so all
			// such blank tasks share one bucket.
			if (Name == null || Name.Length == 0){
				if (Description == null || Description.Length == 0){
					return "PushTask".GetHashCode();
				}
			}
			// The hash uses only the fields Equals compares, so equal tasks always get equal
			// hashes.
			return (Name == null ? 0 : Name.GetHashCode()) + (Description == null ? 0 : Description.GetHashCode());			
		}

	}

	/// <summary>
	/// Argument passed to script.
	/// </summary>
	[Serializable]
	public class Argument
	{
		public string m_sArgument;
		public bool m_bEncrypt;

		public Argument()
		{
		}

		/// <summary>
		/// Constructor for Argument class.
		/// </summary>
		/// <param name="arg">Input argument.</param>
		/// <param name="bEncrypt">Encrypt argument or not.</param>
		public Argument(string arg, bool bEncrypt)
		{
			m_sArgument = arg;
			m_bEncrypt = bEncrypt;
		}

		public override string ToString()
		{
			return m_sArgument;
		}
	}
}
