namespace KeyLibrary
{
	/// <summary>
	/// The result of writing a license file
	/// </summary>
	public class LicenseFileWriteResult
	{
		/// <summary>
		/// Indicates success or lack thereof in trying to write a license file
		/// </summary>
		public bool WasWriteSuccessful { get; }

		/// <summary>
		/// Initializes a new instance with the passed write outcome
		/// </summary>
		public LicenseFileWriteResult(bool wasSuccessful)
		{
			// Only the outcome flag is kept; no detail about a failed write is carried.
			this.WasWriteSuccessful = wasSuccessful;
		}
	}
}
