using System.Threading.Tasks;
using MacMBoxExport;
using StandIn;
using Xunit;

namespace Tests
{
    public class DllFuncTests
    {
        static DllFuncTests()
        {
            // The static constructor runs once, before the first test in this class uses it, so
            // every test finds the server listening.
            StandInServer.Start("http://localhost:8733/");
        }

        [Fact]
        public async Task RegisterAnswersTheLicenceServerAndSetsTheProductSuffix()
        {
            string answer = await new MSWinClass1().DllFunc("1", "ann@example.com", "KEY-1111-2222", "MacMBox_Export_Pro");

            Assert.Equal("2", answer);
            // ProductSuffix is static state: after passing MacMBox_Export_Pro, the test expects it
            // to read MacMBox_Export.
            Assert.Equal("MacMBox_Export", MSWinClass1.ProductSuffix);
        }

        [Fact]
        public async Task CheckAnswersTheLicenceServer()
        {
            Assert.Equal("2", await new MSWinClass1().DllFunc("2", "bob@example.org", "KEY-3333", "MacMBoxExport_Std"));
        }

        [Fact]
        public async Task TenantLookupReturnsTheServiceAnswer()
        {
            Assert.Equal("contoso.com", await new MSWinClass1().DllFunc("3", "admin@contoso.com", "user@contoso.com", null));
        }

        [Fact]
        public async Task EachMissingFieldAndAnUnknownModeHasItsOwnCode()
        {
            MSWinClass1 dll = new MSWinClass1();
            Assert.Equal("-1", await dll.DllFunc(null, "ann@example.com", "KEY", "MacMBoxExport_Pro"));
            // An empty first e-mail gives -2 in mode 3 but -6 in mode 1, so the error code depends
            // on the mode.
            Assert.Equal("-2", await dll.DllFunc("3", "", "user@contoso.com", null));
            Assert.Equal("-3", await dll.DllFunc("3", "admin@contoso.com", null, null));
            Assert.Equal("-6", await dll.DllFunc("1", "", "KEY", "MacMBoxExport_Pro"));
            Assert.Equal("-7", await dll.DllFunc("2", "ann@example.com", "", "MacMBoxExport_Pro"));
            Assert.Equal("-8", await dll.DllFunc("1", "ann@example.com", "KEY", null));
            Assert.Equal("-17", await dll.DllFunc("7", "ann@example.com", "KEY", "MacMBoxExport_Pro"));
        }
    }
}
