/*
 * Provides the driver's transformation factory, built on first read from coordinate system files
 * in a folder chosen from the license or a default. The private constructor only hands the license
 * and a fixed identifier to the base proxy driver.
 */
using System;
using System.IO;
using DriverMetadata;
using Brimeto.Ssi;

namespace Brimeto.Ssi.Driver.CarpoBased.Driver.SP80.Windows
{
    /// <summary>
    /// Driver class for SP80 GNSS Radio
    /// </summary>
    [SensorDriver(typeof(DriverInformation))]
    public class SP80Driver : Brimeto.Ssi.DriverProxy.Gnss.Windows.Bridge.ProxyGnssDriver
    {
        private Brimeto.Ssi.DriverCommon.Interfaces.Gnss.ITransformationFactory transformationFactory;
        private SP80Driver(IApplicationLicense license) : base(license, "Brimeto.Ssi.Driver.CarpoBased.Driver.SP80")
        {
        }

        /// <summary>
        /// Gets the transformation factory.
        /// </summary>
        /// <value>
        /// The transformation factory.
        /// </value>
        public override Brimeto.Ssi.DriverCommon.Interfaces.Gnss.ITransformationFactory TransformationFactory
        {
            get
            {
                // The factory is built once; later reads return the cached instance even if the
                // license or folder changes.
                if (transformationFactory == null)
                {
                    // The default data folder is Brimeto\GeoData under the common application
                    // data folder.
                    string dataFolder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brimeto"), "GeoData");
                    // When License is not IApplicationLicenseV2 the cast gives null, the
                    // null-conditional call yields null, and the default folder is kept.
                    var licenseV2 = License as IApplicationLicenseV2;
                    string geoidFile = licenseV2?.SyncGeoidFile("CoordSystemFiles.lst");
                    if (string.IsNullOrWhiteSpace(geoidFile) == false)
                    {
                        // A non-blank synced file path moves the folder to that file's directory,
                        // so both XML databases below must sit beside it.
                        dataFolder = Path.GetDirectoryName(geoidFile);
                    }
                    string databaseFile = Path.Combine(dataFolder, "CoordSystemDatabase.xml");
                    string tddFile = Path.Combine(dataFolder, "TimeDependentTransformationDatabase.xml");
                    transformationFactory = new TransformationFactory.TransformationFactory(dataFolder, databaseFile, tddFile);
                }

                return transformationFactory;
            }
        }
    }
}
