/*
 * Holds the adjustable connection settings: reply timeouts for HID and serial links, the smart
 * card request timeout, the language, and an optional serial port name that replaces the default
 * connector.
 */
using System.Globalization;

namespace Valnenix.digiDevice
{
  /// <summary>
  /// The settings of the digital tachograph device.
  /// </summary>
  public class Settings
  {
    /// <summary>
    /// Only code in this assembly can create Settings, and the constructor gives every property a
    /// default.
    /// </summary>
    internal Settings()
    {
      // Default settings
      this.Language = global::System.Threading.Thread.CurrentThread.CurrentUICulture;
      // Both reply timeouts are in seconds, 2 each, while SmartCardRequestTimeout is in
      // milliseconds, so 80 means 80 ms.
      HIDDefaultRequestTimeout = 2;
      SerialPortDefaultRequestTimeout = 2;
      SmartCardRequestTimeout = 80;
      UseSerialPort = null;
    }

    /// <summary>
    /// The current language of the digital tachograph device.
    /// </summary>
    public CultureInfo Language { get; set; }

    /// <summary>
    /// Default number of seconds to wait for a HID reply.
    /// </summary>
    public int HIDDefaultRequestTimeout { get; set; }

    /// <summary>
    /// Default number of seconds to wait for a serial reply.
    /// </summary>
    public int SerialPortDefaultRequestTimeout { get; set; }

    /// <summary>
    /// Timeout in milliseconds for smart card requests.
    /// </summary>
    public int SmartCardRequestTimeout { get; set; }

    /// <summary>
    /// The serial port that should be used to connect to the device (it must comply with the same protocol).
    /// If not set, the default connector will be used.
    /// </summary>
    public string UseSerialPort { get; set; }
  }
}
