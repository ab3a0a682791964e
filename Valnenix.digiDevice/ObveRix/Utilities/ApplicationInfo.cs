using System;
using System.Reflection;

namespace ObveRix.Utilities
{
	/// <summary>
	/// Cette classe fournit des informations propres à l'application.
	/// </summary>
	internal sealed class ApplicationInfo
	{

		/// <summary>
		/// Retourne le titre de l'application.
		/// </summary>
		public static string Title
		{
			get
			{
				// Retourne le titre de l'application tel qu'il est spécifié dans l'assembly
				if(title==null)
				{
					AssemblyTitleAttribute aTitle = (AssemblyTitleAttribute)Attribute.GetCustomAttribute( Assembly.GetExecutingAssembly(),typeof( AssemblyTitleAttribute ) );
					title = aTitle.Title;
				}
				return title;
			}
		}

		/// <summary>
		/// Retourne la version de l'application.
		/// </summary>
		public static Version Version
		{
			get
			{
				// Retourne la version de l'application telle qu'elle est spécifiée dans l'assembly
				if(version==null)
				{
					version = Assembly.GetExecutingAssembly().GetName().Version;
				}
				return version;
			}
		}

		/// <summary>
		/// Retourne la société de l'application.
		/// </summary>
		public static String CompanyName
		{
			get
			{
				// Retourne la société de l'application telle qu'elle est spécifiée dans l'assembly
				if(companyName==null)
				{
					AssemblyCompanyAttribute aCompanyName = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute( Assembly.GetExecutingAssembly(),typeof( AssemblyCompanyAttribute ) );
					companyName = aCompanyName.Company;
				}

				return companyName;
			}
		}

		/// <summary>
		/// Retourne le copyright de l'application.
		/// </summary>
		public static String Copyright
		{
			get
			{
				// Retourne le copyright de l'application tel qu'il est spécifié dans l'assembly
				if(copyright==null)
				{
					AssemblyCopyrightAttribute aCopyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute( Assembly.GetExecutingAssembly(),typeof( AssemblyCopyrightAttribute ) );
					copyright = aCopyright.Copyright;
				}

				return copyright;
			}
		}

		private static string title;
		private static Version version;
		private static String companyName;
		private static String copyright;

	}
}
