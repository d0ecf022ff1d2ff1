using System;
using KeyLibrary;

namespace Example
{
	/// <summary>
	/// Makes a license key and an activation code for it, reads both back from their raw text and prints what it read
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Runs the example
		/// </summary>
		public static void Main()
		{
			LicenseKey made = new LicenseKey("Example Company", 5, new DateTime(2030, 1, 1), new[] { Products.ProductA, Products.ProductB }, LicenseTypes.FullActivated);
			ActivationCode madeCode = new ActivationCode(made, "5$", "support@example.com", new DateTime(2031, 1, 1));

			LicenseKey key = new LicenseKey(made.RawKey);
			ActivationCode code = new ActivationCode(madeCode.RawCode);
			Console.WriteLine("Key:        " + key.RawKey);
			Console.WriteLine("Name:       " + key.Name);
			Console.WriteLine("Users:      " + key.NumUsers);
			Console.WriteLine("Expiration: " + key.Expiration);
			Console.WriteLine("Products:   " + String.Join(", ", key.Products));
			Console.WriteLine("Type:       " + key.LicenseType + " (trial: " + key.IsTrial + ", activated: " + key.IsActivated + ")");
			Console.WriteLine("Code:       " + code.RawCode);
			Console.WriteLine("Code id:    " + code.Id + ", email: " + code.Email + ", expiration: " + code.Expiration);
		}
	}
}
