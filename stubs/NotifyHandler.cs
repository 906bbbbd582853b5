// Stand-in for the notify (log) component that Push.dll writes its log through: it appends one
// line a message to a text file.
using System;
using System.IO;

namespace NotifyHandler
{
	/// <summary>
	/// Priority of a notification.
	/// </summary>
	[Flags]
	public enum ePQ_NOTIFY_PRIORITY
	{
		NOTIFY_PRIORITY_CRITICAL = 1,
		NOTIFY_PRIORITY_HIGH = 2,
		NOTIFY_PRIORITY_NORMAL = 4
	}

	/// <summary>
	/// Type of a notification.
	/// </summary>
	[Flags]
	public enum ePQ_NOTIFY_TYPE
	{
		NOTIFY_TYPE_ERROR = 1,
		NOTIFY_TYPE_WARNING = 2,
		NOTIFY_TYPE_INFO = 4
	}

	/// <summary>
	/// Log that appends each notification that passes the filters to FilePath joined with FileName.
	/// </summary>
	public class NotifyLogClass
	{
		private string m_fileName = "";
		private string m_filePath = "";
		private ePQ_NOTIFY_PRIORITY m_priorityFilter;
		private ePQ_NOTIFY_TYPE m_typeFilter;

		/// <summary>
		/// Log file name.
		/// </summary>
		public string FileName
		{
			get{return m_fileName;}
			set{m_fileName = value;}
		}

		/// <summary>
		/// Folder of the log file.
		/// </summary>
		public string FilePath
		{
			get{return m_filePath;}
			set{m_filePath = value;}
		}

		public void INotifyHandler_set_PriorityFilter(ePQ_NOTIFY_PRIORITY filter)
		{
			m_priorityFilter = filter;
		}

		public void INotifyHandler_set_TypeFilter(ePQ_NOTIFY_TYPE filter)
		{
			m_typeFilter = filter;
		}

		/// <summary>
		/// Appends "time, type, source, message" as one line when the type and priority pass the filters.
		/// </summary>
		public void Notify(string sender, ePQ_NOTIFY_TYPE type, ePQ_NOTIFY_PRIORITY priority,
			int code, string message, string source, DateTime time)
		{
			if ((type & m_typeFilter) == 0 || (priority & m_priorityFilter) == 0)
			{
				return;
			}
			lock (this)
			{
				Directory.CreateDirectory(FilePath);
				File.AppendAllText(Path.Combine(FilePath, FileName),
					String.Format("{0:s}\t{1}\t{2}\t{3}{4}", time, type, source, message, Environment.NewLine));
			}
		}
	}
}
