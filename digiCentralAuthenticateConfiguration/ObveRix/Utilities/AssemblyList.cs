/*
 * Collects a root assembly and the assemblies it references, depth-first with an explicit stack,
 * each distinct name once along with its depth; references are followed only from assemblies whose
 * names start with the application's file name or company name.
 */
using System;
using System.Collections;
using System.Reflection;

namespace ObveRix.Utilities
{
	internal sealed class AssemblyList
	{

		public static ArrayList GetUsedAssemblyList(Assembly root)
		{
			Hashtable table = new Hashtable();
			ArrayList assemblyList = new ArrayList();
			Stack lookupList = new Stack();
			lookupList.Push(new AssemblyInfo(root, 0));

			// go through the tree of referenced assemblies
			while (lookupList.Count > 0)
			{
				AssemblyInfo assembly = (AssemblyInfo)lookupList.Pop();

				// Keyed by simple name without version, so a second version of the same assembly
				// is dropped.
				if (!(table.Contains(assembly.Name)))
				{
					table.Add(assembly.Name, assembly.Name);
					assemblyList.Add(assembly);

					if (assembly.Name.StartsWith(ApplicationInfo.AssemblyName) | assembly.Name.StartsWith(ApplicationInfo.CompanyName))
					{
						foreach (AssemblyName reference in assembly.Assembly.GetReferencedAssemblies())
						{
							Assembly childAssembly = null;
							try
							{
								childAssembly = Assembly.ReflectionOnlyLoad(reference.FullName);
							}
							catch
							{
							}
							// References that fail to load are skipped.
							if (childAssembly != null)
							{
								lookupList.Push(new AssemblyInfo(childAssembly, assembly.Level + 1));
							}
						}
					}
				}
			}
			return assemblyList;
		}

	}
}
