using Valnenix.System;
using System.Globalization;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents a date & time language.
    /// </summary>
    public class CardReaderLanguage
    {
        internal CardReaderLanguage(string name) 
        {
            this.Name = name;
        }

        /// <summary>
        /// Gets a culture name that consists of: <a language>-<a region or country>.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Gets the name of the culture in the language native to the culture.
        /// </summary>
        public string NativeName
        {
            get
            {
                return new CultureInfo(Name).NativeName;
            }
        }
        /// <summary>
        /// Gets the name of the culture in English.
        /// </summary>
        public string EnglishName
        {
            get
            {
                return new CultureInfo(Name).EnglishName;
            }
        }

        /// <summary>
        /// Converts the current state to a byte array.
        /// </summary> 
        public byte[] ToBytes()
        {
            ByteArray data = new ByteArray(ByteArray.FromIA5String(Name));
            data.Append(new byte[1]);
            return data.ToBytes();
        }
    }
}
