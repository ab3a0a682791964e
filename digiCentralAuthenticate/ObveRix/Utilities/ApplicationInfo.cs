using System;
using System.Reflection;

namespace ObveRix.Utilities
{
    /// <summary>
    /// ApplicationInfo provides the application's attributes of name, version,
    /// company etc. as defined in Properties\AssemblyInfo.cs.
    /// </summary>
    internal sealed class ApplicationInfo
    {
        private static string title = null;

        /// <summary>
        /// Gets the assembly's display name. Read-only.
        /// </summary>
        /// <value>The assembly's display name.</value>
        public static string Title
        {
            get
            {
                if (title == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    AssemblyTitleAttribute attribute =
                        (AssemblyTitleAttribute)Attribute.GetCustomAttribute(
                            assembly, typeof(AssemblyTitleAttribute));
                    title = attribute.Title;
                }
                return title;
            }
        }

        private static Version version = null;

        /// <summary>
        /// Gets the assembly's version. Read-only.
        /// </summary>
        /// <value>The assembly's version.</value>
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

        private static string companyName = null;

        /// <summary>
        /// Gets the assembly's company name. Read-only.
        /// </summary>
        /// <value>The assembly's company name.</value>
        public static string CompanyName
        {
            get
            {
                if (companyName == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    AssemblyCompanyAttribute attribute =
                        (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(
                            assembly, typeof(AssemblyCompanyAttribute));
                    companyName = attribute.Company;
                }
                return companyName;
            }
        }

        private static string copyright = null;

        /// <summary>
        /// Gets the assembly's copyright. Read-only.
        /// </summary>
        /// <value>The assembly's copyright date.</value>
        public static string Copyright
        {
            get
            {
                if (copyright == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    AssemblyCopyrightAttribute attribute =
                        (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(
                            assembly, typeof(AssemblyCopyrightAttribute));
                    copyright = attribute.Copyright;
                }
                return copyright;
            }
        }
    }
}
