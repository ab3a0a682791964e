/*
 * The Windows service "digiCentral Authenticate" that hosts the company-card connections, and the
 * program's entry point, which hands the service to the service control manager.
 */
using System.ServiceProcess;

namespace digiCentralAuthenticate
{
    public partial class Service : ServiceBase
    {
        public Service()
        {
            // Set here, as ApplicationSettings reads the name from a new instance.
            this.ServiceName = "digiCentral Authenticate";
        }

        static void Main()
        {
            ServiceBase.Run(new Service());
        }
    }
}
