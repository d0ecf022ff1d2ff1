using System;
using KeyLibrary;
using Xunit;

namespace KeyLibrary.Tests
{
	/// <summary>
	/// Tests of carrying a license file's outcome
	/// </summary>
	public class LicenseFileResultTests
	{
		[Fact]
		public void ResultsCarryTheOutcome()
		{
			// The parameterless form means a failed read with no contents. A successful read never
			// takes null contents.
			LicenseFileReadResult failed = new LicenseFileReadResult();
			Assert.False(failed.WasReadSuccessful);
			Assert.Null(failed.FileContents);
			LicenseFileReadResult read = new LicenseFileReadResult("contents");
			Assert.True(read.WasReadSuccessful);
			Assert.Equal("contents", read.FileContents);
			Assert.Equal("fileContents", Assert.Throws<ArgumentNullException>(() => new LicenseFileReadResult(null)).ParamName);
			Assert.True(new LicenseFileWriteResult(true).WasWriteSuccessful);
			Assert.False(new LicenseFileWriteResult(false).WasWriteSuccessful);
		}
	}
}
