/*
 * Key made of a hardware XML string and a settings XML string for the binding dictionaries. Null
 * inputs become empty strings, so a key built from null equals one built from empty text. Equals
 * compares both strings by value. CompareTo orders by hardware first, then by settings. The hash
 * is computed once in the constructor, because both strings are readonly.
 */
namespace QUARORIO.CP.CaliContainers
{
    using System;

    /// <summary>
    /// A class which contains a pair of Hardware xml and Settings xml as one key
    /// for a hash map.
    /// </summary>
    internal class CaliContXmlHashKey : IComparable<CaliContXmlHashKey>
    {
        /// <summary>
        /// Both strings are empty; the pool files every binding under this key, so a lookup with it
        /// matches all bindings of a printer/paper pair.
        /// </summary>
        public static readonly CaliContXmlHashKey Empty = new CaliContXmlHashKey(string.Empty, string.Empty);

        public readonly string HardwareXml;
        public readonly string SettingsXml;

        /// <summary>
        /// Cached result of the static GetHashCode. It never changes, because the strings it is
        /// built from are readonly.
        /// </summary>
        private readonly int _hashCode;

        public CaliContXmlHashKey(string hardwareXml, string settingsXml)
        {
            this.HardwareXml = hardwareXml ?? string.Empty;
            this.SettingsXml = settingsXml ?? string.Empty;

            this._hashCode = GetHashCode(this.HardwareXml, this.SettingsXml);
        }

        /// <summary>
        /// With string hashes h and s the result is (391 + h) * 23 + s; unchecked lets the sum wrap
        /// on overflow instead of throwing.
        /// </summary>
        public static int GetHashCode(string hardwareXml, string settingsXml)
        {
            unchecked
            {
                return (17 * 23 + hardwareXml.GetHashCode()) * 23 + settingsXml.GetHashCode();
            }
        }

        public int CompareTo(CaliContXmlHashKey other)
        {
            int result = this.HardwareXml.CompareTo(other.HardwareXml);
            if (result == 0)
            {
                result = this.SettingsXml.CompareTo(other.SettingsXml);
            }

            return result;
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            CaliContXmlHashKey otherPpKey = obj as CaliContXmlHashKey;
            if (otherPpKey != null)
            {
                return this.HardwareXml.Equals(otherPpKey.HardwareXml)
                    && this.SettingsXml.Equals(otherPpKey.SettingsXml);
            }

            // Reached only when obj is not a key. object.Equals compares references, which already
            // differed above.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this._hashCode;
        }
    }
}
