using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace KeyLibrary
{
    /// <summary>
    /// A license key instance -- note that not all of the validation associated with a license key will take place in this class;
    /// some of that will occur at one or more other places
    /// 
    /// Contains the following pieces of data:
    /// RawKey - the raw (i.e., originating from a text file or in a zip file) key
    /// Name - the name of the company or individual for whom to license the included products
    /// NumUsers - the number of users, which can also be interpreted as "seats" or "licenses", of the return connection limit
    /// Expiration - the date and time past which this key becomes invalid or inactive (by timer)
    /// Products - the products enabled by this license key
    /// LicenseType - the type of license this license key represents (see enum <see cref="LicenseTypes"/> for types)
    /// Checksum - the checksum to use to generate an activation code
    /// IsTrial - true, if the license type is a TrialXXX type; otherwise, false
    /// IsSubscription - true, if the license type is a SubscriptionXXX type; otherwise, false
    /// IsActivated - true, if the license type is an XXXActivated type; otherwise, false
    /// </summary>
    public class LicenseKey
    {
		/// <summary>
		/// Constructs a LicenseKey instance from the passed raw key
		/// </summary>
		/// <param name="rawKey">the raw (i.e., originating from a text file or in a zip file) data from which the returned LicenseKey is to be constructed</param>
		/// <exception cref="ArgumentNullException">if rawKey is null</exception>
		/// <exception cref="BadKeyException">if rawKey is not a valid license key</exception>
		public LicenseKey(string rawKey)
        {
			// validate input
			if(rawKey == null)
            {
				throw new System.ArgumentNullException("rawKey");
            }

			// pull the key apart and ensure it is of the right format
			string[] pieces = rawKey.Split('.');
			// Five pieces in fixed order: name, checksum, user count, expiration, properties. Base
			// 64 names contain no periods, so the split stays unambiguous.
			if(pieces.Length != 5)
            {
				throw new BadKeyException("a valid license key consists of five substrings delimited by periods", BadKeyException.Reasons.BadStructure);
            }
			if(pieces.Any(v => v == String.Empty))
            {
				throw new BadKeyException("one or more of the five substrings is empty", BadKeyException.Reasons.BadStructure);
            }

			// compute our checksum from the parsed key; this checksum must appear in the key
			string encodedName = pieces[0];
			string encodedChecksum = pieces[1];
			string encodedNumUsers = pieces[2];
			string encodedExpiration = pieces[3];
			string encodedProperties = pieces[4];
			int actualChecksum;
			if (!Int32.TryParse(new string(encodedChecksum.Reverse().ToArray()), NumberStyles.AllowHexSpecifier, null, out actualChecksum))
            {
				throw new BadKeyException("checksum is not a (reversed) hexadecimal number", BadKeyException.Reasons.BadChecksum);
            }
			int propertiesInt;
			// Unlike the other pieces, properties is plain decimal. A leading sign is accepted
			// here, and negatives are rejected further down.
			if(!Int32.TryParse(encodedProperties, out propertiesInt))
            {
				throw new BadKeyException("properties is not an integer", BadKeyException.Reasons.BadProperties);
            }
			// The sum over the encoded name, including any "$" suffix, serves both in the checksum
			// and as the offset removed from the user count and expiration.
			int numericName = numericValue(encodedName);
			// This must equal the checksum computed in the other constructor: the name sum, the
			// properties number itself and the char sums of the two encoded pieces.
			int expectedChecksum = numericName + propertiesInt + numericValue(encodedNumUsers) + numericValue(encodedExpiration);
			if (actualChecksum != expectedChecksum)
			{
				throw new BadKeyException("the checksum does not match the computed checksum", BadKeyException.Reasons.BadChecksum);
			}

			// decode the rest of the components
			string name;
			// A trailing "$" marks a base 64 name. Without it the name is taken verbatim and must
			// not contain whitespace.
			if(encodedName.EndsWith("$"))
            {
				string base64Name = encodedName.Substring(0, encodedName.Length - 1);
				try
				{
					name = Encoding.UTF8.GetString(Convert.FromBase64String(base64Name));
				}
				catch
				{
					throw new BadKeyException("the name is not a valid base 64 encoding", BadKeyException.Reasons.BadName);
				}
			}
			else
            {
				if(encodedName.Any(c => Char.IsWhiteSpace(c)))
                {
					throw new BadKeyException("the name has space characters in it", BadKeyException.Reasons.BadName);
                }
				name = encodedName;
			}
			int parsedNumUsers;
			// The user count is stored as (count + name sum) in reversed hex. E.g. name "QQ==$"
			// sums to 81+81+61+61+36 = 320; count 5 gives 325 = 0x145, written "541".
			if (!Int32.TryParse(new string(encodedNumUsers.Reverse().ToArray()), NumberStyles.AllowHexSpecifier, null, out parsedNumUsers))
			{
				throw new BadKeyException("numUsers is not a (reversed) hexadecimal number", BadKeyException.Reasons.BadNumUsers);
			}
			int numUsers = parsedNumUsers - numericName;
			if (numUsers < 0)
			{
				throw new BadKeyException("numUsers is negative", BadKeyException.Reasons.BadNumUsers);
			}
			long parsedExpiration;
			if (!Int64.TryParse(new string(encodedExpiration.Reverse().ToArray()), NumberStyles.AllowHexSpecifier, null, out parsedExpiration))
			{
				throw new BadKeyException("expiration is not a (reversed) hexadecimal number", BadKeyException.Reasons.BadExpiration);
			}
			// The same name-sum offset applies to the expiration seconds.
			long expirationSeconds = parsedExpiration - numericName;
			if (expirationSeconds < 0)
			{
				throw new BadKeyException("expiration is negative", BadKeyException.Reasons.BadExpiration);
			}
			DateTime? expiration = null;
			// Zero seconds means the key never expires, so Expiration stays null.
			if(expirationSeconds > 0)
            {
				expiration = new DateTime(1970, 1, 1).AddSeconds(expirationSeconds);
			}

			// decode the license type and products from the properties
			if (propertiesInt < 0)
			{
				throw new BadKeyException("properties is negative", BadKeyException.Reasons.BadProperties);
			}
			// Properties = products bitmask * 100 + license type, so any value below 100 has no
			// product bits.
			if (propertiesInt < 100)
			{
				throw new BadKeyException("properties is missing a product component", BadKeyException.Reasons.BadProperties);
			}
			// The license type occupies the last two decimal digits, so only enum values below 100
			// round-trip.
			int licenseTypeValue = propertiesInt % 100;
			if (!Enum.IsDefined(typeof(LicenseTypes), licenseTypeValue))
			{
				throw new BadKeyException(String.Format("license type value {0} is not defined", licenseTypeValue), BadKeyException.Reasons.BadProperties);
			}
			LicenseTypes licenseType = (LicenseTypes)licenseTypeValue;
			int productsPart = propertiesInt / 100;
			string productsBitString = Convert.ToString(productsPart, 2);
			// The binary string is read most significant bit first, e.g. 5 gives "101", and so
			// codes [2, 0]. Products come out in descending code order.
			List<int> productCodes = productsBitString.Select((bit, index) => bit == '1' ? productsBitString.Length - 1 - index : -1).Where(code => code >= 0).ToList();
			List<Products?> decodedProducts = productCodes.Select(code => ProductCodes.GetProduct(code)).ToList();
			// A null entry means the code maps to no product; the first such code is reported.
			if (decodedProducts.Contains(null))
			{
				int missingIndex = decodedProducts.IndexOf(null);
				throw new BadKeyException(String.Format("there is no product with code {0}", productCodes[missingIndex]), BadKeyException.Reasons.BadProperties);
			}

			// success
			this.RawKey = rawKey;
			this.Name = name;
			this.NumUsers = numUsers;
			this.Expiration = expiration;
			this.Products = new ReadOnlyCollection<Products>(decodedProducts.Select(p => p.Value).ToList());
			this.LicenseType = licenseType;
			this.Checksum = actualChecksum;
        }

		/// <summary>
		/// Constructs a LicenseKey instance from the passed information
		/// </summary>
		/// <param name="name">the name of the company or individual requesting this license key instance where the returned LicenseKey is for production</param>
		/// <param name="numUsers">the number of users, which can also be interpreted as "seats" or "licenses", of the return connection limit</param>
		/// <param name="expiration">the expiration of the returned LicenseKey; a value of null indicates that the key never expires, but this is not valid in all situations</param>
		/// <param name="products">the products enabled by the returned LicenseKey</param>
		/// <param name="licenseType">the type of license for the returned LicenseKey; see type <see cref="LicenseTypes"/> for valid options</param>
		public LicenseKey(string name, int numUsers, DateTime? expiration, IEnumerable<Products> products, LicenseTypes licenseType)
		{
			// validate input
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			if (name.Length == 0)
			{
				throw new ArgumentException("name cannot be empty", "name");
			}
			// The UTF-8 byte count equals the length only when every char is a single byte, i.e.
			// U+0000 to U+007F.
			if(!isASCII(name))
			{
				throw new ArgumentException("name is not an ascii string", "name");
			}
			DateTime epoch = new DateTime(1970, 1, 1);
			// Null encodes as zero seconds. A non-null value at or before the epoch would encode
			// as zero or negative seconds, which the parser reads as "never expires" or rejects.
			if(expiration != null && expiration <= epoch)
			{
				throw new ArgumentException("expiration must be later than Jan 1, 1970", "expiration");
			}
			if(products == null)
			{
				throw new ArgumentNullException("products");
			}
			List<Products> productList = products.ToList();
			if(productList.Count == 0)
            {
				throw new ArgumentException("products cannot be empty", "products");
            }
			// Rejects integers cast to LicenseTypes that have no named member.
			if(!Enum.IsDefined(typeof(LicenseTypes), licenseType))
			{
				throw new InvalidEnumArgumentException("the value passed for the licenseType is not a valid enum value");
			}
			this.Name = name;
			this.NumUsers = numUsers;
			this.Expiration = expiration;
			this.Products = new ReadOnlyCollection<Products>(productList);
			this.LicenseType = licenseType;

			// compute our checksum
			string base64Name = Convert.ToBase64String(Encoding.UTF8.GetBytes(name)) + "$";
			int numericName = numericValue(base64Name);
			string numUsersObfuscated = obfuscate(numUsers, numericName);
			int expirationSeconds = 0;
			if(expiration != null)
            {
				expirationSeconds = (int)expiration.Value.Subtract(epoch).TotalSeconds;
            }
			string expirationObfuscated = obfuscate(expirationSeconds, numericName);
			// Each product sets bit (1 << code), so duplicate products collapse into one bit.
			// Aggregate without a seed needs the non-empty list enforced above.
			int productsPart = productList.Select(p => 1 << ProductCodes.GetCode(p)).Aggregate((accum, val) => accum | val);
			// Multiplying by 100 leaves the last two decimal digits free for the license type.
			int propertiesInt = productsPart * 100 + (int)licenseType;
			// Must match the formula the parsing constructor checks, including the "$" in the name
			// sum.
			int checksum = numericName + numericValue(numUsersObfuscated) + numericValue(expirationObfuscated) + propertiesInt;
			// A seed of 0 writes the checksum as plain reversed hex, with no name offset.
			string checksumObfuscated = obfuscate(checksum, 0);

			// success
			this.RawKey = base64Name + '.' + checksumObfuscated + '.' + numUsersObfuscated + '.' + expirationObfuscated + '.' + Convert.ToString(propertiesInt);
			this.Checksum = checksum;
		}

		/// <summary>
		/// Determines if the passed string contains only characters from the ASCII character-encoding standard
		/// </summary>
		/// <param name="str">the string to test for ASCII character encoding inclusion</param>
		/// <returns>true, if the passed string contains only ASCII characters; otherwise, false</returns>
		private bool isASCII(string str)
        {
			// E.g. "é" has length 1 but takes 2 UTF-8 bytes, so it is reported as non-ASCII.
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
			// Sums UTF-16 char codes, e.g. "AB" gives 131; Enumerable.Sum throws OverflowException
			// past Int32.
			return str.Sum(c => c);
        }

		/// <summary>
		/// Performs a very simple "encoding" of the passed value using the passed seed for transformation
		/// Needful for very rudimentary encoding so the client, which is an executable when integrated with the C++ code base, can extract necessary information
		/// </summary>
		/// <param name="value">the originating value to transform</param>
		/// <param name="seed">the seed to apply for the transformation</param>
		/// <returns>a hexadecimal string, representing the passed value in an encoded form</returns>
		private string obfuscate(int value, int seed)
        {
			// Adds the seed, then writes uppercase hex with the digits reversed, e.g. value 5 with
			// seed 320 gives 325 = 0x145, written "541".
			return new string((value + seed).ToString("X").Reverse().ToArray());
		}

		/// <summary>
		/// Gets the raw key used to create this instance
		/// </summary>
		public string RawKey { get; }

		/// <summary>
		/// Gets the name to be used for licensing the products enabled by this license key
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Gets the number of users, which can also be interpreted as "seats" or "licenses", of the return connection limit
		/// </summary>
		public int NumUsers { get; }

		/// <summary>
		/// Gets the expiration of this license key; a value of null indicates a license that does not expire
		/// </summary>
		public DateTime? Expiration { get; }

		/// <summary>
		/// Gets the products to enable for the key
		/// </summary>
		public IReadOnlyCollection<Products> Products { get; }

		/// <summary>
		/// Gets the type of license for this key; see <see cref="LicenseTypes"/> for more details
		/// </summary>
		public LicenseTypes LicenseType { get; }

		/// <summary>
		/// Gets a value that can be used together with a license file (or zip file) to create an activation code
		/// </summary>
		public int Checksum { get; }

		/// <summary>
		/// Gets a value indicating whether or not this license is a trial license (i.e., a demo or overdemo key)
		/// </summary>
		public bool IsTrial { get => LicenseType == LicenseTypes.TrialOverdemoNotSet || LicenseType == LicenseTypes.TrialOverdemoSet || LicenseType == LicenseTypes.TrialSubscriptionOverdemoNotSet || LicenseType == LicenseTypes.TrialSubscriptionOverdemoSet; }

		/// <summary>
		/// Gets a value indicating whether or not this license is a subscription license
		/// </summary>
		public bool IsSubscription { get => LicenseType == LicenseTypes.SubscriptionActivated || LicenseType == LicenseTypes.SubscriptionNotActivated; }

		/// <summary>
		/// Gets a value indicating whether or not this license key has all needed details to be activated by an activation code
		/// </summary>
		public bool IsActivated { get => LicenseType == LicenseTypes.FullActivated || LicenseType == LicenseTypes.MaintenanceActivated || LicenseType == LicenseTypes.SubscriptionActivated; }

		/// <summary>
		/// Gets a value indicating whether or not this license key can overwrite an existing license
		/// </summary>
		public bool CanOverwriteKey { get => LicenseType != LicenseTypes.Unknown && LicenseType != LicenseTypes.TrialOverdemoNotSet && LicenseType != LicenseTypes.TrialSubscriptionOverdemoNotSet; }
	}
}
