/*
 * Describes a product by name, version and build name; the shorter constructors pass empty strings
 * for the version and build name they leave out.
 */
namespace SensorView.WebService
{
	public class ProductInformation
	{
		public ProductInformation(string name) : this(name, string.Empty, string.Empty) { }
		public ProductInformation(string name, string version) : this(name, version, string.Empty) { }

		public ProductInformation(string name, string version, string buildName)
		{
			Name = name;
			// A null version is treated as empty, so ParseAllowEmpty never receives null.
			Version = NumericVersion.ParseAllowEmpty(version ?? string.Empty);
			BuildName = buildName;
		}

		/// <summary>
		/// Leaves Name, Version and BuildName null.
		/// </summary>
		public ProductInformation()
		{
		}

		public NumericVersion Version { get; set; }
		public string Name { get; set; }
		public string BuildName { get; set; }
	}
}
