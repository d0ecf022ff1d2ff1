using System;

namespace KeyLibrary
{
	/// <summary>
	/// The result of reading a license file
	/// </summary>
	public class LicenseFileReadResult
	{
		/// <summary>
		/// Indicates success or lack thereof in trying to read a license file
		/// </summary>
		public bool WasReadSuccessful { get; }

		/// <summary>
		/// If the file was read successfully (i.e., <see cref="WasReadSuccessful"/> is true), the raw contents for the license
		/// </summary>
		public string FileContents { get; }

		/// <summary>
		/// Initializes a new, non read success instance
		/// </summary>
		public LicenseFileReadResult()
		{
			// FileContents stays null here, so callers must check WasReadSuccessful before reading
			// it.
			this.WasReadSuccessful = false;
		}

		/// <summary>
		/// Initializes a new, read success instance
		/// </summary>
		/// <param name="fileContents">the raw file contents read in a license file</param>
		/// <exception cref="ArgumentNullException">if fileContents is null</exception>
		public LicenseFileReadResult(string fileContents)
		{
			// Null is rejected so a successful result always carries contents; an empty string is
			// still accepted.
			if (fileContents == null)
			{
				throw new ArgumentNullException("fileContents");
			}
			
			this.WasReadSuccessful = true;
			this.FileContents = fileContents;
		}
	}
}
