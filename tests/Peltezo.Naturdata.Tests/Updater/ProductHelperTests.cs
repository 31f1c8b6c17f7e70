using Peltezo.Naturdata.Bootstrapper;
using Peltezo.Naturdata.Tests.TestSupport;
using Xunit;

namespace Peltezo.Naturdata.Tests.Updater
{
    [Collection(NaturDbServerCollection.Name)]
    public class ProductHelperTests
    {
        [Fact]
        public void VersionTextNewerThanTheInstalledClient_MeansAnUpdateIsDue()
        {
            // No client is installed beside the test, so the installed version reads as 0.0.
            Assert.True(ProductHelper.HasLatestVersion());
            Assert.EndsWith("Peltezo.Naturdata.Client.zip", ProductHelper.GetUpdatePackagePath());
        }
    }
}
