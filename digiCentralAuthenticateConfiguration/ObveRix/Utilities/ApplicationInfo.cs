using System;
using System.IO;
using System.Reflection;

namespace ObveRix.Utilities
{
	internal sealed class ApplicationInfo
	{

		private static string title;
		private static Version version;
		private static string assemblyName;
		private static string companyName;
		private static string copyright;

		public static string Title
		{
			get
			{
				if (title == null)
				{
					// GetExecutingAssembly is the assembly holding this class, which need not be
					// the entry assembly.
					title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute))).Title;
				}
				return title;
			}
		}

		public static Version Version
		{
			get
			{
				if (version == null)
				{
					version = Assembly.GetExecutingAssembly().GetName().Version;
				}
				return version;
			}
		}

		public static string AssemblyName
		{
			get
			{
				if (assemblyName == null)
				{
					// The file name without extension, e.g. a Location ending in App.exe gives
					// App; AssemblyList matches assembly names against this prefix.
					assemblyName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
				}
				return assemblyName;
			}
		}

		public static string CompanyName
		{
			get
			{
				if (companyName == null)
				{
					companyName = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute))).Company;
				}
				return companyName;
			}
		}

		public static string Copyright
		{
			get
			{
				if (copyright == null)
				{
					copyright = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute))).Copyright;
				}
				return copyright;
			}
		}

	}
}
