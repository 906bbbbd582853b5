using System;
using System.IO;
using System.Xml.Serialization;

namespace Push
{
	/// <summary>
	/// Plays the Push application's part: reads a PushTask from an XML file, pushes it and prints
	/// the progress, each machine's status and the errors.
	/// </summary>
	public class PushExample
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("usage: PushExample task.xml [PERCENT_COMPLETED|MACHINES_PROCESSED]");
				return 2;
			}
			PushTask task;
			using (StreamReader reader = new StreamReader(args[0]))
			{
				task = (PushTask)new XmlSerializer(typeof(PushTask)).Deserialize(reader);
			}

			Push push = new Push(task);
			if (args.Length > 1)
			{
				push.ProgressStyle = (Push.ProgressStrType)Enum.Parse(typeof(Push.ProgressStrType), args[1]);
			}
			push.Progress = delegate(string text, int percent) { Console.WriteLine("progress: {0} ({1}%)", text, percent); };
			push.StatusDelegate = delegate(string name, Push.ProgressStatus status) { Console.WriteLine("{0}: {1}", name, status); };
			Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e) { e.Cancel = true; push.Cancel(); };

			push.Apply();
			Console.WriteLine("errors: {0}", push.ErrorCount);
			Console.WriteLine(push.PushErrors);
			return push.ErrorCount == 0 ? 0 : 1;
		}
	}
}
