using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents a date & time language.
    /// </summary>
    public class Language
    {
        internal Language(byte index, string nativeName)
        {
            Index = index;
            NativeName = nativeName;
        }

        /// <summary>
        /// Gets the internal index in the device (refer to the manual of the device unit).
        /// </summary>
        public byte Index { get; private set; }
        /// <summary>
        /// Gets a culture name that consists of: <a language>-<a region or country>.
        /// </summary>
        public string NativeName { get; private set; }
    }
}
