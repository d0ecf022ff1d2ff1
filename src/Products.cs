namespace KeyLibrary
{
	/// <summary>
	/// The products that a license key can enable; see <see cref="ProductCodes"/> for the code each product has in a key
	/// </summary>
	public enum Products
	{
		/// <summary>
		/// The first product
		/// </summary>
		ProductA,

		/// <summary>
		/// The second product
		/// </summary>
		ProductB
	}
}
