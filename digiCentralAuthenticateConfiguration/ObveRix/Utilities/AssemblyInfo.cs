using System;
using System.Reflection;

namespace ObveRix.Utilities
{
	internal struct AssemblyInfo
	{

		public readonly Assembly Assembly;
		public readonly string Name;
		public readonly string Version;
		public readonly string Location;
		public readonly int Level;

		public AssemblyInfo(Assembly assembly, int level)
		{
			Level = level;
			Assembly = assembly;
			Location = assembly.Location;

			AssemblyName name = assembly.GetName();
			Name = name.Name;
			Version = string.Format("{0}.{1:00}.{2}.{3}", name.Version.Major, name.Version.Minor, name.Version.Build, name.Version.Revision);
		}

	}
}
