using System;
using System.Globalization;

namespace SensorView
{
    /// <summary>
    /// A dotted version of whole numbers, compared part by part as numbers: 6.12 is above 6.9, and
    /// missing parts count as zero, so 7.8 and 7.8.0 are neither less nor greater. The empty
    /// version is below any other.
    /// </summary>
    public class NumericVersion
    {
        private readonly int[] _parts;

        private NumericVersion(string rawVersion, int[] parts)
        {
            RawVersion = rawVersion;
            _parts = parts;
        }

        /// <summary>
        /// The text the version was made from.
        /// </summary>
        public string RawVersion { get; private set; }

        /// <summary>
        /// Throws FormatException on empty text or on a part that is not a whole number.
        /// </summary>
        public static NumericVersion Parse(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                throw new FormatException("A version must not be empty.");
            }

            var texts = version.Split('.');
            var parts = new int[texts.Length];
            for (var i = 0; i < texts.Length; i++)
            {
                parts[i] = int.Parse(texts[i], NumberStyles.None, CultureInfo.InvariantCulture);
            }

            return new NumericVersion(version, parts);
        }

        /// <summary>
        /// As Parse, but the empty string gives the empty version.
        /// </summary>
        public static NumericVersion ParseAllowEmpty(string version)
        {
            return string.IsNullOrEmpty(version) ? new NumericVersion(string.Empty, new int[0]) : Parse(version);
        }

        public override string ToString()
        {
            return RawVersion;
        }

        private int CompareTo(NumericVersion other)
        {
            if (_parts.Length == 0 || other._parts.Length == 0)
            {
                return _parts.Length.CompareTo(other._parts.Length);
            }

            for (var i = 0; i < Math.Max(_parts.Length, other._parts.Length); i++)
            {
                var result = PartAt(i).CompareTo(other.PartAt(i));
                if (result != 0)
                {
                    return result;
                }
            }

            return 0;
        }

        private int PartAt(int index)
        {
            return index < _parts.Length ? _parts[index] : 0;
        }

        public static bool operator <(NumericVersion lhs, NumericVersion rhs)
        {
            return lhs.CompareTo(rhs) < 0;
        }

        public static bool operator >(NumericVersion lhs, NumericVersion rhs)
        {
            return lhs.CompareTo(rhs) > 0;
        }
    }
}
