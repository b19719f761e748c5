/*
 * Checks that licence tiers nest: a tier has itself and the tiers below, UPLOAD lacks PRINT, PRINT
 * lacks FULL, and a new LicenseService starts on UPLOAD. It also checks how a shipping job words
 * its expected duration.
 */
using Ralvirix.Environment;
using Ralvirix.Environment.Models;
using Ralvirix.Environment.Services;
using Xunit;

namespace Ralvirix.Tests
{
	public class EnvironmentTests
	{
		[Fact]
		public void LicenceTiersIncludeTheTiersBelowAndNotAbove()
		{
			Assert.True(Licenses.FULL.Has(Licenses.UPLOAD));
			Assert.True(Licenses.PRINT.Has(Licenses.PRINT));
			Assert.False(Licenses.UPLOAD.Has(Licenses.PRINT));
			Assert.False(Licenses.PRINT.Has(Licenses.FULL));
			Assert.Same(Licenses.UPLOAD, new LicenseService().Active);
		}

		[Fact]
		public void ShippingJobTellsOneDayForGoServicesElseOneToThreeDays()
		{
			var go = new ShippingJob { Name = "DPD GO", Summary = "DPD express" };
			var standard = new ShippingJob { Name = "DPD", Summary = "DPD standard" };
			// The GO service gets the German one-day text and the standard one gets the
			// one-to-three-day text; ToString returns Summary.
			Assert.Equal("innerhalb eines Tages", go.ExpectedDurationText);
			Assert.Equal("in 1-3 Tagen", standard.ExpectedDurationText);
			Assert.Equal("DPD express", go.ToString());
		}
	}
}
