namespace KeyLibrary
{
	/// <summary>
	/// The types of license that a license key can represent; a key stores its type as its properties number modulo 100,
	/// so every value stays below 100
	/// </summary>
	public enum LicenseTypes
	{
		/// <summary>
		/// A license of no known type
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// A full license that has been activated
		/// </summary>
		FullActivated,

		/// <summary>
		/// A maintenance license that has been activated
		/// </summary>
		MaintenanceActivated,

		/// <summary>
		/// A subscription license that has been activated
		/// </summary>
		SubscriptionActivated,

		/// <summary>
		/// A subscription license that has not been activated
		/// </summary>
		SubscriptionNotActivated,

		/// <summary>
		/// A trial license whose overdemo is not set
		/// </summary>
		TrialOverdemoNotSet,

		/// <summary>
		/// A trial license whose overdemo is set
		/// </summary>
		TrialOverdemoSet,

		/// <summary>
		/// A trial subscription license whose overdemo is not set
		/// </summary>
		TrialSubscriptionOverdemoNotSet,

		/// <summary>
		/// A trial subscription license whose overdemo is set
		/// </summary>
		TrialSubscriptionOverdemoSet
	}
}
