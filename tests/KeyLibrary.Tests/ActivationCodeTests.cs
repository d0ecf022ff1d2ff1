using System;
using System.Linq;
using System.Text;
using KeyLibrary;
using Xunit;

namespace KeyLibrary.Tests
{
	/// <summary>
	/// Tests of making and reading activation codes
	/// </summary>
	public class ActivationCodeTests
	{
		/// <summary>
		/// Shared by every test here. Its Checksum also feeds into the code's own checksum.
		/// </summary>
		private static readonly LicenseKey key = new LicenseKey("Acme", 3, null, new[] { Products.ProductA }, LicenseTypes.FullActivated);
		/// <summary>
		/// Has seconds, so a round trip must keep the time to the second.
		/// </summary>
		private static readonly DateTime expiration = new DateTime(2031, 2, 3, 4, 5, 6);

		[Fact]
		public void MadeCodeReadsBackEveryValue()
		{
			// The second code is built only from RawCode, so every value must survive the text
			// form.
			ActivationCode read = new ActivationCode(new ActivationCode(key, "3$", "help@example.com", expiration).RawCode);
			Assert.Equal(key.RawKey, read.LicenseKey.RawKey);
			Assert.Equal("3$", read.Id);
			Assert.Equal("help@example.com", read.Email);
			Assert.Equal(expiration, read.Expiration);
		}

		[Fact]
		public void MakingRefusesBadArguments()
		{
			Assert.Equal("licenseKey", Assert.Throws<ArgumentNullException>(() => new ActivationCode(null, "3$", "a@b", expiration)).ParamName);
			Assert.Equal("id", Assert.Throws<ArgumentNullException>(() => new ActivationCode(key, null, "a@b", expiration)).ParamName);
			Assert.Equal("id", Assert.Throws<ArgumentException>(() => new ActivationCode(key, "", "a@b", expiration)).ParamName);
			Assert.Equal("email", Assert.Throws<ArgumentNullException>(() => new ActivationCode(key, "3$", null, expiration)).ParamName);
			Assert.Equal("email", Assert.Throws<ArgumentException>(() => new ActivationCode(key, "3$", "", expiration)).ParamName);
			// The key maker refuses this same expiration too.
			Assert.Equal("expiration", Assert.Throws<ArgumentException>(() => new ActivationCode(key, "3$", "a@b", new DateTime(1970, 1, 1))).ParamName);
		}

		/// <summary>
		/// "1.1" in part 8 makes ten parts. The changed email with a stale checksum fails on the
		/// checksum before its contents are looked at.
		/// </summary>
		[Theory]
		[InlineData(5, "", true, nameof(BadCodeException.Reasons.BadStructure))]
		[InlineData(8, "1.1", true, nameof(BadCodeException.Reasons.BadStructure))]
		[InlineData(7, "ZZ", false, nameof(BadCodeException.Reasons.BadChecksum))]
		[InlineData(6, "b3RoZXJAZXhhbXBsZS5jb20=", false, nameof(BadCodeException.Reasons.BadChecksum))]
		[InlineData(5, "@@@", true, nameof(BadCodeException.Reasons.BadId))]
		[InlineData(6, "@@@", true, nameof(BadCodeException.Reasons.BadEmail))]
		[InlineData(8, "ZZ", true, nameof(BadCodeException.Reasons.BadExpiration))]
		public void ReadingRefusesAChangedPart(int part, string value, bool fixChecksum, string reason)
		{
			// A raw code is Base64 of UTF-8 text. That text is the key's five parts followed by
			// id, email, checksum and expiration, at indexes 5 to 8.
			string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(new ActivationCode(key, "3$", "help@example.com", expiration).RawCode)).Split('.');
			parts[part] = value;
			if (fixChecksum)
			{
				// Recomputed as the format has it, so the row reaches the check it names: the char
				// sums of id, email and expiration plus the key's checksum, in hex written
				// backwards.
				int checksum = parts[5].Sum(c => c) + parts[6].Sum(c => c) + parts[8].Sum(c => c) + key.Checksum;
				parts[7] = new string(checksum.ToString("X").Reverse().ToArray());
			}
			string rawCode = Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Join(".", parts)));
			Assert.Equal(reason, Assert.Throws<BadCodeException>(() => new ActivationCode(rawCode)).Reason.ToString());
		}

		[Fact]
		public void ReadingRefusesNullNonBase64AndABadKeyInside()
		{
			Assert.Equal("rawCode", Assert.Throws<ArgumentNullException>(() => new ActivationCode(null)).ParamName);
			// Text that is not Base64 gives BadStructure, not a FormatException.
			Assert.Equal(BadCodeException.Reasons.BadStructure, Assert.Throws<BadCodeException>(() => new ActivationCode("!!!")).Reason);
			string[] keyParts = key.RawKey.Split('.');
			// Only the key's checksum is broken here, yet the key's own exception comes out rather
			// than a BadCodeException.
			keyParts[1] = "1";
			string rawCode = Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Join(".", keyParts) + ".MyQ=.YUBi.1.1"));
			Assert.Equal(BadKeyException.Reasons.BadChecksum, Assert.Throws<BadKeyException>(() => new ActivationCode(rawCode)).Reason);
		}
	}
}
