using System.Collections;
using System.IO;

namespace PqConfigGenerator
{
	/// <summary>
	/// Generates a config file from a template in which each "%NAME%" is replaced by the value
	/// that the variable file gives as a "NAME=value" line.
	/// </summary>
	public class ConfigGenerator
	{
		private Hashtable m_variables = new Hashtable();
		private string m_configFile;

		/// <summary>
		/// Constructor for ConfigGenerator.
		/// </summary>
		/// <param name="variableFile">File of "NAME=value" lines.</param>
		/// <param name="configFile">Template of the config file.</param>
		public ConfigGenerator(string variableFile, string configFile)
		{
			m_configFile = configFile;
			foreach (string line in File.ReadAllLines(variableFile))
			{
				int equals = line.IndexOf('=');
				if (equals > 0)
				{
					m_variables[line.Substring(0, equals).Trim()] = line.Substring(equals + 1);
				}
			}
		}

		/// <summary>
		/// Writes the template, with every variable filled in, to outputFile.
		/// </summary>
		/// <param name="outputFile">Generated config file.</param>
		public void Generate(string outputFile)
		{
			string text = File.ReadAllText(m_configFile);
			foreach (DictionaryEntry variable in m_variables)
			{
				text = text.Replace("%" + variable.Key + "%", (string)variable.Value);
			}
			File.WriteAllText(outputFile, text);
		}
	}
}
