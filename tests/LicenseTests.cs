/*
 * Checks that a key file whose checksum does not match is still read field by field but is not
 * valid. It also checks that a product licence without a key is unavailable and refuses to install
 * such a file.
 */
using System;
using System.IO;
using Alvono.Licensing.VMI;
using Alvono.Obretix;
using Xunit;

namespace Obretix.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void License_WithAMismatchedChecksumDecodesButIsNotValid()
        {
            License license = new License(TestHost.WriteInvalidKey(ProductLicense.ProductId, "Jane Roe"));
            Assert.Equal(ProductLicense.ProductId, license.ProductId);
            Assert.Equal("Pelnolio POP3 Connector", license.ProductName);
            Assert.Equal("Jane Roe", license.Name);
            // Date and limit checks pass on their own; only IsValid is false, so the checksum is
            // what rejects this key.
            Assert.True(license.IsStartValid && license.IsEndValid && license.IsUnlimited);
            Assert.False(license.IsValid);
        }

        [Fact]
        public void ProductLicense_WithoutAKeyIsNotValidAndRefusesAnInvalidKey()
        {
            ProductLicense license = new ProductLicense(new HostName());
            Assert.False(license.IsAvailable);
            Assert.False(license.IsValid);
            string fileName = TestHost.WriteInvalidKey(ProductLicense.ProductId, "Jane Roe");
            // Install throws, and the message names the file, which leaves the licence as invalid
            // as before.
            var error = Assert.Throws<ApplicationException>(() => license.Install(fileName));
            Assert.Equal(string.Format("License key {0} is invalid or expired.", fileName), error.Message);
            Assert.False(license.IsValid);
        }
    }
}
