using System;

namespace Brimeto.Ssi.Driver.CarpoBased.Driver.SP80
{
    class DriverMetadata : IDriverInformation
    {
        public Guid UniqueId
        {
            get
            {
                // A new Guid is built on each read, but its value never changes and equals the
                // assembly-level Guid attribute in CommonAssemblyInfo.cs.
                return new Guid("41628196-9740-423F-9643-2A5902D4A5AD");
            }
        }

        public string DisplayName
        {
            get
            {
                return "Brimeto SP80 Proxy Driver";
            }
        }

        public string Version
        {
            get
            {
                return CommonAssemblyInfo.Version;
            }
        }

        public string Copyright
        {
            get
            {
                return CommonAssemblyInfo.Copyright;
            }
        }

        public string LicenseName
        {
            get
            {
                return "SpectraPrecisionGNSS";
            }
        }
    }
}
