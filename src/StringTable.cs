/*
 * Looks up strings by name through one static resource manager shared by all callers, using the
 * calling thread's UI culture; the Format helpers fill the looked-up string's placeholders with
 * the given values.
 */
using System.Resources;
using Microsoft.Win32;
using System.Threading;
using System.Reflection;

namespace Push
{
	internal class StringTable
	{
		static readonly ResourceManager resources = 
			  new ResManagerEx("Push","[Push.dll]/../Shared", "Push.Strings", 
			  typeof(StringTable).Assembly);

		
		public static string GetString(string name)
		{
			// The culture is read on every call, so setting CurrentUICulture, as Apply does,
			// changes later lookups on that thread.
			return resources.GetString(name, Thread.CurrentThread.CurrentUICulture);
		}

		public static string Format(string name, object param)
		{
			return string.Format(GetString(name), param);
		}

		public static string Format(string name, object param1, object param2)
		{
			return string.Format(GetString(name), param1, param2);
		}		

		public static string Format(string name, object[] parameters)
		{
			return string.Format(GetString(name), parameters);
		}		

		public string this[string name]
		{
			get { return GetString(name); }
		}
	}
}
