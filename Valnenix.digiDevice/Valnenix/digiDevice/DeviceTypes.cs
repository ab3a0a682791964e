/*
 * Extension methods that turn device types and manufacturer codes into display text.
 */
namespace Valnenix.digiDevice
{
    public static class DeviceTypesExtension
    {
        public static string ToDescription(this DeviceTypes d)
        {
            // Five types have fixed display names; any other value falls back to its enum name.
            switch (d)
            {
                case DeviceTypes.digidl:
                    return "digiDL";
                case DeviceTypes.digidleex:
                    return "digiDLe/ex";
                case DeviceTypes.digivu2:
                    return "digivu";
                case DeviceTypes.digifobpro2:
                    return "digifobpro";
                case DeviceTypes.digicard2:
                    return "digicard";
                default:
                    return d.ToString();
            }
        }
    }

    public static class ManufacturerCodeExtension
    {
        public static string ToDescription(this ManufacturerCode m)
        {
            // The code is formatted as two uppercase hex digits, so 0x0A becomes "0A" and looks up
            // resource "ManufacturerCode0A"; with no such text, the bare "0A" is returned.
            string code = string.Format("{0:X2}", (byte)m);
            string result = Properties.Resources.ResourceManager.GetString("ManufacturerCode" + code);

            if (string.IsNullOrEmpty(result))
                return code;
            else
                return result;
        }
    }
}
