/*
 * Proxy choice; the nonzero values equal the SOCKS protocol versions 4 and 5.
 */
namespace digiCentral
{
    public enum ProxyOptions
    {
        None = 0,
        SOCKS4 = 4,
        SOCKS5 = 5
    }

}
