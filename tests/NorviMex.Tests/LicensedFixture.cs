using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorviMex.Tests
{
    /// <summary>
    /// Tests begin behind the licence check: this fixture itself sets, by reflection, the state
    /// that a valid licence leaves in HelpCalcs. Nothing in the product does.
    /// </summary>
    public class LicensedFixture
    {
        static readonly BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic;

        public LicensedFixture() { SetLicensed(true); }

        public static void SetLicensed(bool valid)
        {
            typeof(HelpCalcs).GetField("licenseIsValid", Static).SetValue(null, valid);
            typeof(HelpCalcs).GetField("ProductName", Static).SetValue(null, valid ? "company_qr" : "");
        }
    }

    [CollectionDefinition("Licensed")]
    public class LicensedCollection : ICollectionFixture<LicensedFixture> { }
}
