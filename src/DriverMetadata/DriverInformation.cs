using System;
using Brimeto.Ssi;

namespace DriverMetadata
{
    /// <summary>
    /// Identity reported for the driver registration.
    /// </summary>
    internal class DriverInformation : IDriverInformation
    {
        public Guid UniqueId
        {
            // A new Guid is built on each read, but it always has the same value. Changing it
            // would make the driver register as a different one.
            get { return new Guid("41628196-9740-423F-9643-2A5902D4A5AD"); }
        }

        public string DisplayName
        {
            get { return "Brimeto SP80 Proxy Driver"; }
        }

        public string Version
        {
            get { return BuildConstants.VersionString; }
        }

        public string Copyright
        {
            get { return BuildConstants.CopyrightNotice; }
        }

        public string LicenseName
        {
            // The licence name under which the driver is licensed.
            get { return "SpectraPrecisionGNSS"; }
        }
    }
}
