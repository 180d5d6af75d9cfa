using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ExchangeServices;
using Autodesk.AutoCAD.Internal;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Tests.AcWindows
{
    // The addresses the Exchange commands hand on and the product identity they read, with the host's
    // side (product data, web-services helper) set on the stand-in.
    [Collection("AcWindows")]
    public class ExchangeTests
    {
        [Fact]
        public void StoreAddressComesFromTheWebServicesWhenTheRegistryHasNone()
        {
            HostApplicationServices.Current.MachineRegistryProductRootKey = @"Software\Tests\NoSuchProduct";
            WSUtils.Urls[WebServicesRequestUrlCode.ExchangeServices] = "http://127.0.0.1:8765/exchange";

            Assert.Equal("http://127.0.0.1:8765/exchange", ExchangeSettings.Instance.HomePageUrl);
            Assert.False(ExchangeSettings.IsButtonVisible);
        }

        [Fact]
        public void ProductIdentityIsReadFromNestedEntries()
        {
            // Read once, by the first use of the service.
            AcApp.InfoCenter.UPIXMLData = "<upivalue><upi name=\"productline\" id=\"ACD\"><upi name=\"release\" id=\"2013\"/></upi></upivalue>";

            Assert.Equal("ACD", UPIService.UPIData.Productline);
            Assert.Equal("2013", UPIService.UPIData.Release);
            Assert.Equal("en", UPIService.Language);
        }
    }
}
