/*
 * Reports whether an installed Windows service has the given name, compared case-sensitively
 * against ServiceName.
 */
using System.ServiceProcess;

namespace ObveRix.Utilities
{
	internal sealed class ServiceControllerHelper
	{

		public static bool Exists(string serviceName)
		{
			foreach (ServiceController s in ServiceController.GetServices())
			{
				if (s.ServiceName == serviceName)
				{
					return true;
				}
			}
			return false;
		}

	}
}
