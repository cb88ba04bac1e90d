/*
 * Passes the first command-line argument to the license installer registered for that license's
 * product, loading the installer class by reflection; any failure while locating, loading or
 * running it shows an error naming the product.
 */
namespace Alvono.Licensing.ImportVMI
{
    using Alvono.Licensing.VMI;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    internal class Application
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // With no arguments nothing happens.
            if(args.Length > 0)
            {
                License license = new License(args[0]);
                if(license != null)
                {
                     try
                     {
                        // If the created object is not an ILicenseInstaller, the as cast gives
                        // null and the call throws into the catch.
                        LicenseInstallerLocation licenseInstallerLocation = new LicenseInstallerLocation(license.ProductId);
                        (Activator.CreateInstanceFrom(licenseInstallerLocation.AssemblyLocation, licenseInstallerLocation.ClassName).Unwrap() as ILicenseInstaller).InstallLicenseKey(args[0]);
                     }
                     catch
                     {
                        MessageBox.Show(string.Format("Can not load license installer for {0}. Product is not installed or installation is damaged.\nInstall {0} and try again.", license.ProductName), "License Key Installer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                     }
                }
            }
        }
    }
}
