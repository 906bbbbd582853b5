using System;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Reflection;

namespace Push
{
	/// <summary>
	/// Product short name used for registry paths.
	/// </summary>
	[AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple=true)]
	public class ProductShortName : System.Attribute
	{
		private string m_sShortName;

		/// <summary>
		/// Constructor for short name.
		/// </summary>
		/// <param name="sShortName">Short name of product.</param>
		public ProductShortName(string sShortName)
		{
			m_sShortName = sShortName;
		}

		/// <summary>
		/// Returns the short name.
		/// </summary>
		public string ShortName
		{
			get{return m_sShortName;}
		}
	}
}
