using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Push
{
	/// <summary>
	/// Resource manager that looks first in resource files ("baseName[.culture].resources") in a
	/// folder given by a path in which "[name.dll]" stands for the folder of the assembly, and then
	/// in the assembly's own embedded resources.
	/// </summary>
	public class ResManagerEx : ResourceManager
	{
		private string m_folder;

		/// <summary>
		/// Constructor for ResManagerEx.
		/// </summary>
		/// <param name="name">Name of the assembly, as written in the path.</param>
		/// <param name="path">Folder of the resource files, e.g. "[Push.dll]/../Shared".</param>
		/// <param name="baseName">Base name of the resources.</param>
		/// <param name="assembly">Assembly that holds the built-in resources.</param>
		public ResManagerEx(string name, string path, string baseName, Assembly assembly)
			: base(baseName, assembly)
		{
			m_folder = path.Replace("[" + name + ".dll]", Path.GetDirectoryName(assembly.Location));
		}

		/// <summary>
		/// Returns the string from the folder's file for the culture or its nearest parent that has
		/// the name, else the built-in string.
		/// </summary>
		public override string GetString(string name, CultureInfo culture)
		{
			for (CultureInfo c = culture ?? CultureInfo.CurrentUICulture; ; c = c.Parent)
			{
				string file = Path.Combine(m_folder, BaseNameField + (c.Name.Length > 0 ? "." + c.Name : "") + ".resources");
				if (File.Exists(file))
				{
					using (ResourceSet set = new ResourceSet(file))
					{
						string text = set.GetString(name);
						if (text != null)
						{
							return text;
						}
					}
				}
				if (c.Name.Length == 0)
				{
					return base.GetString(name, culture);
				}
			}
		}
	}
}
