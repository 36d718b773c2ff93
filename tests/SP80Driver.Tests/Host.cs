using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimeto.Ssi;
using Brimeto.Ssi.DriverCommon.Interfaces.Gnss;
using Brimeto.Ssi.DriverProxy.Gnss.Windows.Bridge;

namespace SP80Driver.Tests
{
    /// <summary>
    /// Joins the driver as the host does: the class marked [SensorDriver], created through its
    /// private constructor with a licence.
    /// </summary>
    internal static class Host
    {
        public static readonly string GeoData = Path.Combine(AppContext.BaseDirectory, "GeoData");

        public static readonly Type DriverType = typeof(TransformationFactory.TransformationFactory).Assembly.GetTypes().Single(t => t.GetCustomAttribute<SensorDriverAttribute>() != null);

        public static ProxyGnssDriver Create(IApplicationLicense license)
        {
            return (ProxyGnssDriver)Activator.CreateInstance(DriverType, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { license }, null);
        }

        public static ITransformationFactory Factory()
        {
            return Create(new LicenseV2()).TransformationFactory;
        }
    }

    internal class LicenseV1 : IApplicationLicense
    {
    }

    /// <summary>
    /// Syncs every file into GeoData, or answers SyncedFile when that is set.
    /// </summary>
    internal class LicenseV2 : IApplicationLicenseV2
    {
        public string SyncedFile { get; set; }

        public string SyncGeoidFile(string fileName)
        {
            return SyncedFile ?? Path.Combine(Host.GeoData, fileName);
        }
    }
}
