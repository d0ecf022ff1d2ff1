using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using KeyLibrary;
using Xunit;

namespace KeyLibrary.Tests
{
	/// <summary>
	/// Tests of making and reading license keys, and of what a key allows
	/// </summary>
	public class LicenseKeyTests
	{
		private static readonly Products[] both = { Products.ProductA, Products.ProductB };

		/// <summary>
		/// Joins the five parts of a raw key, with the checksum computed from the other four as the format has it
		/// </summary>
		private static string Forge(string name, string users, string expiration, string properties)
		{
			// TryParse leaves 0 for text that is not a number. A part like "x" therefore passes
			// the checksum and fails on its own check.
			int.TryParse(properties, out int propertiesInt);
			int checksum = name.Sum(c => c) + users.Sum(c => c) + expiration.Sum(c => c) + propertiesInt;
			// The checksum goes second, in hex written backwards: 374 is 0x176, stored as "671".
			return String.Join(".", name, new string(checksum.ToString("X").Reverse().ToArray()), users, expiration, properties);
		}

		[Fact]
		public void MadeKeyReadsBackEveryValue()
		{
			DateTime expiration = new DateTime(2030, 6, 1, 12, 30, 15);
			LicenseKey made = new LicenseKey("Acme Corp", 25, expiration, both, LicenseTypes.SubscriptionActivated);
			string[] parts = made.RawKey.Split('.');
			Assert.Equal(5, parts.Length);
			// A made name is stored as Base64 of its UTF-8 with a trailing "$". A name without the
			// "$" is read as plain text.
			Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("Acme Corp")) + "$", parts[0]);

			LicenseKey read = new LicenseKey(made.RawKey);
			Assert.Equal("Acme Corp", read.Name);
			Assert.Equal(25, read.NumUsers);
			Assert.Equal(expiration, read.Expiration);
			Assert.Equivalent(both, read.Products);
			Assert.Equal(LicenseTypes.SubscriptionActivated, read.LicenseType);
			Assert.Equal(made.Checksum, read.Checksum);
		}

		[Fact]
		public void KeyThatNeverExpiresReadsBackWithNullExpiration()
		{
			LicenseKey made = new LicenseKey("Acme", 1, null, new[] { Products.ProductB }, LicenseTypes.FullActivated);
			Assert.Null(new LicenseKey(made.RawKey).Expiration);
		}

		[Fact]
		public void NameWithoutTrailingDollarIsReadAsPlainText()
		{
			// "Acme" sums to 374: 3 users are 377 (0x179) and no expiration is 374 (0x176), both reversed
			LicenseKey read = new LicenseKey(Forge("Acme", "971", "671", "101"));
			Assert.Equal("Acme", read.Name);
			Assert.Equal(3, read.NumUsers);
			Assert.Equal(new[] { Products.ProductA }, read.Products);
		}

		[Fact]
		public void MakingRefusesBadArguments()
		{
			Assert.Equal("name", Assert.Throws<ArgumentNullException>(() => new LicenseKey(null, 1, null, both, LicenseTypes.FullActivated)).ParamName);
			Assert.Equal("name", Assert.Throws<ArgumentException>(() => new LicenseKey("", 1, null, both, LicenseTypes.FullActivated)).ParamName);
			// Only the accented letter sets this name apart from a valid one.
			Assert.Equal("name", Assert.Throws<ArgumentException>(() => new LicenseKey("Acmé", 1, null, both, LicenseTypes.FullActivated)).ParamName);
			Assert.Equal("expiration", Assert.Throws<ArgumentException>(() => new LicenseKey("Acme", 1, new DateTime(1970, 1, 1), both, LicenseTypes.FullActivated)).ParamName);
			Assert.Equal("products", Assert.Throws<ArgumentNullException>(() => new LicenseKey("Acme", 1, null, null, LicenseTypes.FullActivated)).ParamName);
			Assert.Equal("products", Assert.Throws<ArgumentException>(() => new LicenseKey("Acme", 1, null, new Products[0], LicenseTypes.FullActivated)).ParamName);
			Assert.Throws<InvalidEnumArgumentException>(() => new LicenseKey("Acme", 1, null, both, (LicenseTypes)99));
		}

		/// <summary>
		/// "1" for users or expiration is valid hex but is still refused by that part's check. 99,
		/// 199 and 401 are numbers the properties check refuses.
		/// </summary>
		[Theory]
		[InlineData(2, "", BadKeyException.Reasons.BadStructure)]
		[InlineData(4, "101.1", BadKeyException.Reasons.BadStructure)]
		[InlineData(1, "ZZ", BadKeyException.Reasons.BadChecksum)]
		[InlineData(1, "1", BadKeyException.Reasons.BadChecksum)]
		[InlineData(0, "@@@$", BadKeyException.Reasons.BadName)]
		[InlineData(0, "Ac me", BadKeyException.Reasons.BadName)]
		[InlineData(2, "ZZ", BadKeyException.Reasons.BadNumUsers)]
		[InlineData(2, "1", BadKeyException.Reasons.BadNumUsers)]
		[InlineData(3, "ZZ", BadKeyException.Reasons.BadExpiration)]
		[InlineData(3, "1", BadKeyException.Reasons.BadExpiration)]
		[InlineData(4, "x", BadKeyException.Reasons.BadProperties)]
		[InlineData(4, "99", BadKeyException.Reasons.BadProperties)]
		[InlineData(4, "199", BadKeyException.Reasons.BadProperties)]
		[InlineData(4, "401", BadKeyException.Reasons.BadProperties)]
		public void ReadingRefusesAChangedPart(int part, string value, BadKeyException.Reasons reason)
		{
			string[] parts = new LicenseKey("Acme", 3, new DateTime(2030, 1, 1), both, LicenseTypes.FullActivated).RawKey.Split('.');
			parts[part] = value;
			// Any change except to the checksum itself gets a fresh checksum. That way the row
			// meets the reason it names instead of BadChecksum.
			string rawKey = part == 1 ? String.Join(".", parts) : Forge(parts[0], parts[2], parts[3], parts[4]);
			Assert.Equal(reason, Assert.Throws<BadKeyException>(() => new LicenseKey(rawKey)).Reason);
		}

		[Fact]
		public void ReadingRefusesNullAndTooFewParts()
		{
			Assert.Equal("rawKey", Assert.Throws<ArgumentNullException>(() => new LicenseKey(null)).ParamName);
			// Four parts are too few; a key has five.
			Assert.Equal(BadKeyException.Reasons.BadStructure, Assert.Throws<BadKeyException>(() => new LicenseKey("a.b.c.d")).Reason);
		}

		/// <summary>
		/// Unknown allows nothing. Activated keys may be overwritten; of the rest, only
		/// subscriptions and trials with Overdemo set may.
		/// </summary>
		[Theory]
		[InlineData(LicenseTypes.Unknown, false, false, false, false)]
		[InlineData(LicenseTypes.FullActivated, false, false, true, true)]
		[InlineData(LicenseTypes.MaintenanceActivated, false, false, true, true)]
		[InlineData(LicenseTypes.SubscriptionActivated, false, true, true, true)]
		[InlineData(LicenseTypes.SubscriptionNotActivated, false, true, false, true)]
		[InlineData(LicenseTypes.TrialOverdemoNotSet, true, false, false, false)]
		[InlineData(LicenseTypes.TrialOverdemoSet, true, false, false, true)]
		[InlineData(LicenseTypes.TrialSubscriptionOverdemoNotSet, true, false, false, false)]
		[InlineData(LicenseTypes.TrialSubscriptionOverdemoSet, true, false, false, true)]
		public void LicenseTypeTellsWhatTheKeyAllows(LicenseTypes type, bool trial, bool subscription, bool activated, bool canOverwrite)
		{
			// Read back from RawKey, so the flags come from the stored properties and not from the
			// constructor's arguments.
			LicenseKey key = new LicenseKey(new LicenseKey("Acme", 1, null, both, type).RawKey);
			Assert.Equal(trial, key.IsTrial);
			Assert.Equal(subscription, key.IsSubscription);
			Assert.Equal(activated, key.IsActivated);
			Assert.Equal(canOverwrite, key.CanOverwriteKey);
		}
	}
}
