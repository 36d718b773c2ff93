// Stand-in for the Brimeto precision SDK that loads the driver: the plug-in types that the driver
// and its host call, and nothing else. The SDK itself is not to be had.
using System;
using Brimeto.Ssi.DriverCommon.Interfaces.Gnss;

namespace Brimeto.Ssi
{
    /// <summary>
    /// Identity that a driver reports to the host.
    /// </summary>
    public interface IDriverInformation
    {
        /// <summary>Gets the driver's unique id.</summary>
        Guid UniqueId { get; }

        /// <summary>Gets the driver's display name.</summary>
        string DisplayName { get; }

        /// <summary>Gets the driver's version.</summary>
        string Version { get; }

        /// <summary>Gets the driver's copyright notice.</summary>
        string Copyright { get; }

        /// <summary>Gets the name of the licence the driver runs under.</summary>
        string LicenseName { get; }
    }

    /// <summary>
    /// Marks a driver class and names the type that holds its identity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SensorDriverAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance naming the driver information type.
        /// </summary>
        public SensorDriverAttribute(Type driverInformationType)
        {
            DriverInformationType = driverInformationType;
        }

        /// <summary>Gets the type that implements <see cref="IDriverInformation"/>.</summary>
        public Type DriverInformationType { get; }
    }

    /// <summary>
    /// The application's licence, handed to a driver when the host creates it.
    /// </summary>
    public interface IApplicationLicense
    {
    }

    /// <summary>
    /// A licence that can also sync data files.
    /// </summary>
    public interface IApplicationLicenseV2 : IApplicationLicense
    {
        /// <summary>
        /// Syncs the named file and returns its full path.
        /// </summary>
        string SyncGeoidFile(string fileName);
    }
}

namespace Brimeto.Ssi.DriverProxy.Gnss.Windows.Bridge
{
    /// <summary>
    /// Base class of a proxy GNSS driver. The receiver connection is the device's and not part of
    /// this stand-in.
    /// </summary>
    public abstract class ProxyGnssDriver
    {
        /// <summary>
        /// Initializes the driver with the application's licence and the driver's namespace.
        /// </summary>
        protected ProxyGnssDriver(IApplicationLicense license, string driverNamespace)
        {
            License = license;
        }

        /// <summary>Gets the licence the driver was created with.</summary>
        protected IApplicationLicense License { get; }

        /// <summary>Gets the driver's transformation factory.</summary>
        public abstract ITransformationFactory TransformationFactory { get; }
    }
}
