namespace SensorView
{
    /// <summary>
    /// A product's name and version, as in "Installer 3.2.1".
    /// </summary>
    public class ProductNumber
    {
        /// <summary>
        /// The last word is the version when it is one, and the text before it is the name; a
        /// text whose last word is no version is all name, with an empty version.
        /// </summary>
        public ProductNumber(string productNumber)
        {
            var split = productNumber.LastIndexOf(' ');
            var lastWord = productNumber.Substring(split + 1);
            try
            {
                Version = NumericVersion.Parse(lastWord);
                Name = split < 0 ? string.Empty : productNumber.Substring(0, split);
            }
            catch (System.FormatException)
            {
                Version = NumericVersion.ParseAllowEmpty(string.Empty);
                Name = productNumber;
            }
        }

        public ProductNumber(string name, string version)
        {
            Name = name;
            Version = NumericVersion.ParseAllowEmpty(version);
        }

        public string Name { get; private set; }
        public NumericVersion Version { get; private set; }
    }
}
