using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace KeyLibrary
{
	/// <summary>
	/// A long (compared to a license key) alphanumeric code used to activate a license key
	/// Contains the following pieces of data:
	/// RawCode - the raw (i.e., originating from a text file or in a zip file) data for this code
	/// LicenseKey - the license key for which this object is an activation code
	/// Id - an identifier for the type of activation code; format: "N$" where N is number of users for user-based activation
	/// Email - the email address to contact if there is some problem with this code
	/// Expiration - the date and time past which this code is no longer good
	/// </summary>
	public class ActivationCode
    {
		/// <summary>
		/// Constructs an ActivationCode instance from the passed raw key 
		/// </summary>
		/// <param name="rawCode">the raw (i.e., originating from a text file or in a zip file) data from which the returned ActivationCode is to be constructed</param>
		/// <exception cref="ArgumentNullException">if rawCode is null</exception>
		/// <exception cref="BadCodeException">if rawCode is not a valid authorization code</exception>
		public ActivationCode(string rawCode)
        {
			// validate input
			if(rawCode == null)
			{
				throw new System.ArgumentNullException("rawCode");
			}

			// decode
			string decoded;
			// Any failure of the outer base 64 decode is reported as BadStructure, because nothing
			// inside the payload can be read yet.
			try
			{
				decoded = fromBase64(rawCode);
			}
			catch
			{
				throw new BadCodeException("the rawCode is not a valid base 64 encoding", BadCodeException.Reasons.BadStructure);
			}
			// The license key text brings its own five periods, so a valid payload has nine
			// pieces: five key pieces, then id, email, checksum and expiration.
			string[] pieces = decoded.Split('.');
			if (pieces.Length != 9)
			{
				throw new BadCodeException("a valid payload consists of nine substrings delimited by periods", BadCodeException.Reasons.BadStructure);
			}
			// A doubled or trailing period yields an empty piece, which would otherwise reach the
			// checksum and decoders as an empty string.
			if (pieces.Any(v => v == String.Empty))
			{
				throw new BadCodeException("one or more of the nine substrings is empty", BadCodeException.Reasons.BadStructure);
			}

			// get component values and verify checksum
			string rawKey = String.Join(".", pieces.Take(5));
			// These indexes must match the join order used when building RawCode in the other
			// constructor.
			string encodedId = pieces[5];
			string encodedEmail = pieces[6];
			string encodedChecksum = pieces[7];
			string encodedExpiration = pieces[8];
			// The first five pieces are checked by LicenseKey itself; a bad key surfaces as its
			// BadKeyException, not as a BadCodeException.
			LicenseKey key = new LicenseKey(rawKey);
			int parsedChecksum;
			// The checksum is uppercase hex with its digits reversed, e.g. "D3" is read as 0x3D =
			// 61.
			if (!Int32.TryParse(new string(encodedChecksum.Reverse().ToArray()), NumberStyles.AllowHexSpecifier, null, out parsedChecksum))
			{
				throw new BadCodeException("payload checksum is not a (reversed) hexadecimal number", BadCodeException.Reasons.BadChecksum);
			}
			// The checksum is taken over the still-encoded id, email and expiration text plus the
			// key's checksum, so it is checked before those pieces are decoded.
			int actual = numericValue(encodedId) + numericValue(encodedEmail) + numericValue(encodedExpiration) + key.Checksum;
			if (parsedChecksum != actual)
			{
				throw new BadCodeException("the payload checksum does not match the computed payload checksum", BadCodeException.Reasons.BadChecksum);
			}

			// decode the rest of the components
			string id;
			// Id and email are decoded only after the checksum matched, so a failure here is
			// reported against the specific field.
			try
			{
				id = fromBase64(encodedId);
			}
			catch
			{
				throw new BadCodeException("the id is not a valid base 64 encoding", BadCodeException.Reasons.BadId);
			}
			string email;
			try
			{
				email = fromBase64(encodedEmail);
			}
			catch
			{
				throw new BadCodeException("the email is not a valid base 64 encoding", BadCodeException.Reasons.BadEmail);
			}
			long expirationSeconds;
			// Expiration uses the same reversed hex, e.g. "08151" is read as 0x15180 = 86400
			// seconds, giving Jan 2, 1970.
			if (!Int64.TryParse(new string(encodedExpiration.Reverse().ToArray()), NumberStyles.AllowHexSpecifier, null, out expirationSeconds))
			{
				throw new BadCodeException("activation expiration is not a (reversed) hexadecimal number", BadCodeException.Reasons.BadExpiration);
			}
			DateTime expiration = new DateTime(1970, 1, 1).AddSeconds(expirationSeconds);

			// success
			this.RawCode = rawCode;
			this.LicenseKey = key;
			this.Id = id;
			this.Email = email;
			this.Expiration = expiration;
		}

		/// <summary>
		/// Constructs an ActivationCode instance from the passed information
		/// </summary>
		/// <param name="licenseKey">the license key associated with the returned ActivationCode</param>
		/// <param name="id">the ID (typically N$ where N is the number of users) of the returned ActivationCode</param>
		/// <param name="email">the email address (in case the customer needs help) of the returned ActivationCode</param>
		/// <param name="expiration">the expiration of the returned ActivationCode; must be strictly greater than the "Unix points of time" (Jan 1, 1970 00:00:00)</param>
		/// <exception cref="ArgumentNullException">if licenseKey, id, or email is null</exception>
		/// <exception cref="ArgumentException">if email is an empty string</exception>
		/// <exception cref="ArgumentException">if id is an empty string</exception>
		/// <exception cref="ArgumentException">if expiration is less than or equal to Jan 1, 1970 00:00:00</exception>
		public ActivationCode(LicenseKey licenseKey, string id, string email, DateTime expiration)
		{
			// validate input
			if (licenseKey == null)
			{
				throw new ArgumentNullException("licenseKey");
			}
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}
			if (id == "")
			{
				throw new ArgumentException("id is empty", "id");
			}
			if (email == null)
			{
				throw new ArgumentNullException("email");
			}
			if (email == "")
			{
				throw new ArgumentException("email is empty", "email");
			}
			// The expiration must be strictly after this epoch so the encoded seconds count is
			// positive.
			DateTime epoch = new DateTime(1970, 1, 1);
			if (expiration <= epoch)
			{
				throw new ArgumentException("expiration must be later than Jan 1, 1970", "expiration");
			}

			// set the pieces
			string encodedId = toBase64(id);
			string encodedEmail = toBase64(email);
			// Fractional seconds are dropped in the encoded form, while Expiration keeps the value
			// as passed.
			int seconds = (int)expiration.Subtract(epoch).TotalSeconds;
			// Uppercase hex, digits reversed, e.g. 86400 = 0x15180 is written "08151".
			string encodedExpiration = new string(seconds.ToString("X").Reverse().ToArray());
			// This sum must stay identical to the one the parsing constructor recomputes, or every
			// code built here fails its own checksum check.
			int value = numericValue(encodedId) + numericValue(encodedEmail) + numericValue(encodedExpiration) + licenseKey.Checksum;
			string encodedChecksum = new string(value.ToString("X").Reverse().ToArray());
			// Pieces are joined in the order the parser reads them, and the whole payload is base
			// 64 encoded once more.
			this.RawCode = toBase64(licenseKey.RawKey + "." + encodedId + "." + encodedEmail + "." + encodedChecksum + "." + encodedExpiration);
			this.LicenseKey = licenseKey;
			this.Id = id;
			this.Email = email;
			this.Expiration = expiration;
		}

		/// <summary>
		/// Determines if the passed string contains only characters from the ASCII character-encoding standard
		/// </summary>
		/// <param name="str">the string to test for ASCII character encoding inclusion</param>
		/// <returns>true, if the passed string contains only ASCII characters; otherwise, false</returns>
		private bool isASCII(string str)
        {
			return System.Text.Encoding.UTF8.GetByteCount(str) == str.Length;
        }

		/// <summary>
		/// Gets a numeric value based on a sum of ASCII values for each character
		/// Used for computing simple checksums for the key
		/// </summary>
		/// <param name="str">the string for which to compute the numeric value</param>
		/// <returns>the numeric value of the passed string</returns>
		private int numericValue(string str)
        {
			// Sums UTF-16 char codes, e.g. "AB" gives 65 + 66 = 131; Enumerable.Sum throws
			// OverflowException if the total exceeds Int32.
			return str.Sum(c => c);
        }

		/// <summary>
		/// Encodes a string as its base 64 equivalent
		/// </summary>
		/// <param name="str">the string to encode</param>
		/// <returns>the base 64 equivalent of the passed string</returns>
		private string toBase64(string str)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
			return System.Convert.ToBase64String(bytes);
		}

		/// <summary>
		/// Decodes a string from its base 64 equivalent
		/// </summary>
		/// <param name="str">an encoded string</param>
		/// <returns>the unencoded raw string</returns>
		/// <exception cref="FormatException">if str is not a base 64 encoded string</exception>
		private string fromBase64(string str)
        {
			// Convert.FromBase64String throws FormatException on bad characters or length;
			// UTF8.GetString replaces invalid bytes instead of throwing.
			byte[] data = System.Convert.FromBase64String(str);
			return System.Text.Encoding.UTF8.GetString(data);
        }

		/// <summary>
		/// Gets the original (probably originating from a file) raw code used to create this instance
		/// </summary>
		public string RawCode { get; }

		/// <summary>
		/// Gets the license key for which this instance is an activation code
		/// </summary>
		public LicenseKey LicenseKey { get; }

		/// <summary>
		/// Gets the type of activation code, typically of the form N$ where N is the number of users
		/// </summary>
		public string Id { get; }

		/// <summary>
		/// Gets the email address to contact if anything goes wrong with this key
		/// </summary>
		public string Email { get; }

		/// <summary>
		/// Gets the date and time past which this activation code is no longer good
		/// </summary>
		public DateTime Expiration { get; }
	}
}
