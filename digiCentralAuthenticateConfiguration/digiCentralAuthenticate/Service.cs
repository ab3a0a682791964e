/*
 * Supplies the fixed service name that ApplicationSettings also uses as the last folder name of
 * its settings and log path.
 */
namespace digiCentralAuthenticate
{
    public sealed class Service
    {
        // =====================================================================
        #region ServiceName
        // =====================================================================
        public string ServiceName { get { return "digiCentral Authenticate"; } }

        // =====================================================================
        #endregion
        // =====================================================================
    }
}
