/*
 * Runs the licence import tool's entry point on a key file, after the constructor has removed the
 * product's VMI registry key. With that key gone, the tool reports that no installer can be
 * loaded.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Alvono.Licensing.VMI;
using Alvono.Obretix;
using Microsoft.Win32;
using Xunit;

namespace Obretix.Tests
{
    public class ImportVmiTests
    {
        internal static readonly string KeyName = @"Software\Alvono Software\VMI\" + XmlConvert.ToString(ProductLicense.ProductId);

        public ImportVmiTests()
        {
            TestHost.Init();
            Registry.LocalMachine.DeleteSubKeyTree(KeyName, false);
        }

        internal static void ImportVmi(string fileName)
        {
            // The string array is wrapped in an object array so that Invoke passes it as Main's
            // single argument.
            Assembly.Load("ImportVMI").GetType("Alvono.Licensing.ImportVMI.Application")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { fileName } });
        }

        [Fact]
        public void ImportVmi_WithoutAnInstallerSaysSo()
        {
            string fileName = TestHost.WriteInvalidKey(ProductLicense.ProductId, "Jane Roe");
            Ui.Run(() => ImportVmi(fileName),
                Ui.Answer("Can not load license installer for Pelnolio POP3 Connector. Product is not installed", DialogResult.OK));
        }
    }
}
