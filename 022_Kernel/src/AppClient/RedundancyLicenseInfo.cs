namespace Kernel.AppClient
{
	/// <summary>
	/// A class that holds licensing information.
	/// </summary>
	public class RedundancyLicenseInfo
	{
		/// <summary>
		/// Setters store values as given, with no range check; zero or negative counts are kept
		/// unchanged.
		/// </summary>
		private long _numberOfTags;
		private long _numberOfClients;
		/// <summary>
		/// Reference fields start as null and stay null until set, so readers of LicenseType and
		/// LicenseVersion must handle null.
		/// </summary>
		private string _licenseTypeDescription;
		private string _licenseVersion;

		/// <summary>
		/// Leaves every field at its default: counts zero, strings null.
		/// </summary>
		public RedundancyLicenseInfo()
		{
		}

		/// <summary>
		/// Gets or sets the expected number of tags managed by the server.
		/// </summary>
		public long NumberOfTags
		{
			get => _numberOfTags;
			set => _numberOfTags = value;
		}

		/// <summary>
		/// Gets or sets the number of clients the server supports.
		/// </summary>
		public long NumberOfClients
		{
			get => _numberOfClients;
			set => _numberOfClients = value;
		}

		/// <summary>
		/// Gets or sets the license type description.
		/// </summary>
		public string LicenseType
		{
			get => _licenseTypeDescription;
			set => _licenseTypeDescription = value;
		}

		/// <summary>
		/// Gets or sets the license version.
		/// </summary>
		public string LicenseVersion
		{
			get => _licenseVersion;
			set => _licenseVersion = value;
		}
	}
}
