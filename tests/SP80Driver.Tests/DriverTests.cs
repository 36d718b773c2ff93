/*
 * Tests the SP80 proxy driver by loading it the way a host does: Host finds the class marked
 * [SensorDriver] and builds it through its non-public constructor with a licence. Host.Factory
 * uses a LicenseV2 that resolves each geodata file name to the GeoData folder beside the test
 * binaries. DriverTests covers the driver's identity, frame lookups, the three frames Initialize
 * reports and tectonic plates, and what a licence that yields no folder leads to. TransformTests
 * runs the Initialize-then-Transform pair on positions and geoid files. Each test builds its own
 * driver, so no factory state is shared between tests.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Brimeto.Ssi;
using Brimeto.Ssi.DriverCommon.Interfaces.Gnss;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;
using Xunit;

namespace SP80Driver.Tests
{
    public class DriverTests
    {
        [Fact]
        public void HostReadsTheIdentityThatTheAttributeNames()
        {
            // The information object is created from the type named on the driver's attribute, not
            // from the driver itself.
            var information = (IDriverInformation)Activator.CreateInstance(Host.DriverType.GetCustomAttribute<SensorDriverAttribute>().DriverInformationType);

            // UniqueId must match the assembly-level Guid attribute, so the two have to change
            // together.
            Assert.Equal(new Guid(Host.DriverType.Assembly.GetCustomAttribute<GuidAttribute>().Value), information.UniqueId);
            Assert.Equal("Brimeto SP80 Proxy Driver", information.DisplayName);
            Assert.Equal("SpectraPrecisionGNSS", information.LicenseName);
        }

        [Fact]
        public void AV2LicenceGivesTheSyncedFolderAndOneFactory()
        {
            var driver = Host.Create(new LicenseV2());

            // Two reads returning the same instance show that the factory is built once per
            // driver, not on every read of the property.
            Assert.Same(driver.TransformationFactory, driver.TransformationFactory);
            Assert.Equal("ITRF2014", driver.TransformationFactory.GetReferenceName(1));
        }

        public static TheoryData<IApplicationLicense> LicencesWithoutFolder()
        {
            // LicenseV1 implements no SyncGeoidFile, and this LicenseV2 answers a blank path for
            // every file name, so neither license gives the factory a geodata folder.
            return new TheoryData<IApplicationLicense> { new LicenseV1(), new LicenseV2 { SyncedFile = " " } };
        }

        [Theory]
        [MemberData(nameof(LicencesWithoutFolder))]
        public void WithoutASyncedFolderTheAbsentDefaultFolderGivesNothing(IApplicationLicense license)
        {
            ITransformationFactory factory = Host.Create(license).TransformationFactory;

            // With no geodata every lookup falls back: -1 for an epoch, null for names and
            // parameters, and a failed result from Transform.
            Assert.Equal(-1, factory.GetReferenceEpoch(1));
            Assert.Null(factory.GetReferenceName(1));
            Assert.Null(factory.Initialize(52.5, 13.4, 1, ReferenceFrameEpoch.UserDefined, 2024.5, 3, ReferenceFrameEpoch.Reference, 0, TectonicPlate.NoPlate));
            Assert.False(factory.Transform(1, 2024.5, 52.5, 13.4, 0, 0).success);
        }

        [Fact]
        public void FrameLookupsFindTheFrameBackAndAnUnknownIdGivesNothing()
        {
            ITransformationFactory factory = Host.Factory();

            Assert.Equal("ITRF2008", factory.GetReferenceName(2));
            Assert.Equal(2005.0, factory.GetReferenceEpoch(2));
            // Both ID schemes must round-trip, so frame 2 maps to EPSG 7911 and back to 2.
            Assert.Equal(2, factory.GetReferenceFrameIDFromGlobalEpsgId(factory.GetGlobalEpsgId(2)));
            Assert.Equal(2, factory.GetReferenceFrameIDFromISOId(factory.GetISOId(2)));
            Assert.Equal(7911, factory.GetGlobalEpsgId(2));
            Assert.Null(factory.GetReferenceName(99));
            Assert.Equal(-1, factory.GetISOId(99));
        }

        [Theory]
        [InlineData(TectonicPlate.NoPlate, TectonicPlate.Eurasia)]
        [InlineData((TectonicPlate)55, (TectonicPlate)55)]
        public void InitializeGivesTheThreeFramesAndThePlateUsed(TectonicPlate plate, TectonicPlate used)
        {
            TransformationParameters parameters = Host.Factory().Initialize(52.5, 13.4, 3, ReferenceFrameEpoch.UserDefined, 2024.5, 2, ReferenceFrameEpoch.Reference, 0, plate);

            // The source reports its frame's own epoch of 2000.0, not the 2024.5 passed for the
            // user-defined source epoch.
            Assert.Equal(("ETRF2000", 2000.0), (parameters.Source.ReferenceFrameName, parameters.Source.ReferenceEpoch));
            Assert.Equal(7911, parameters.Target.ReferenceGlobalEpsgId);
            Assert.Equal("ITRF2014", parameters.SourceGlobal.ReferenceFrameName);
            Assert.Equal(used, parameters.TectonicPlate);
        }

        [Theory]
        [InlineData(64.1, -21.9, new[] { TectonicPlate.Eurasia, TectonicPlate.NortAmerica })]
        [InlineData(52.5, 13.4, new[] { TectonicPlate.Eurasia })]
        public void PlateNeighboursAreThePlatesWhoseBoxHoldsThePosition(double latitude, double longitude, TectonicPlate[] plates)
        {
            Assert.Equal(plates, Host.Factory().GetTectonicPlateNeighbours(latitude, longitude, 0));
        }
    }

    public class TransformTests
    {
        /// <summary>
        /// Source and target epochs are both 2024.5, with height 100, so only the frames and the
        /// target mode differ from call to call.
        /// </summary>
        private static TransformationResult Transform(int source, int target, ReferenceFrameEpoch targetMode, double latitude, double longitude, long gpsTime = 0)
        {
            ITransformationFactory factory = Host.Factory();
            factory.Initialize(latitude, longitude, source, ReferenceFrameEpoch.UserDefined, 2024.5, target, targetMode, 2024.5, TectonicPlate.NoPlate);
            return factory.Transform(source, 2024.5, latitude, longitude, 100, gpsTime);
        }

        private static double Metres(TransformationResult result)
        {
            // 111195 m per degree of latitude, with longitude scaled by cos 52.5°; for example, a
            // 0.00001° shift north comes to about 1.11 m.
            double north = (result.destL - 52.5) * 111195;
            double east = (result.destG - 13.4) * 111195 * Math.Cos(52.5 * Math.PI / 180);
            return Math.Sqrt(north * north + east * east + (result.destH - 100) * (result.destH - 100));
        }

        [Fact]
        public void TheSameFrameAndEpochGiveThePositionBack()
        {
            TransformationResult result = Transform(3, 3, ReferenceFrameEpoch.UserDefined, 52.5, 13.4);

            Assert.True(result.success);
            Assert.True(Metres(result) < 1e-6);
        }

        [Fact]
        public void ToEtrf2000AndBackComesHome()
        {
            // Frame 1 to frame 3 at the same epoch must move the point between 0.1 and 2 m, and
            // reversing it must come back to within 1 mm.
            TransformationResult etrf = Transform(1, 3, ReferenceFrameEpoch.UserDefined, 52.5, 13.4);
            ITransformationFactory factory = Host.Factory();
            factory.Initialize(52.5, 13.4, 3, ReferenceFrameEpoch.UserDefined, 2024.5, 1, ReferenceFrameEpoch.UserDefined, 2024.5, TectonicPlate.NoPlate);

            Assert.InRange(Metres(etrf), 0.1, 2);
            Assert.True(Metres(factory.Transform(3, 2024.5, etrf.destL, etrf.destG, etrf.destH, 0)) < 0.001);
        }

        [Fact]
        public void ObservationTakesTheTargetEpochFromGpsTimeAndThePlateMovesThePosition()
        {
            // Milliseconds from the GPS epoch to 1 Jan 2020, which Observation mode turns into
            // target epoch 2020.0.
            long gpsTime = (long)(new DateTime(2020, 1, 1) - new DateTime(1980, 1, 6)).TotalMilliseconds;
            TransformationResult result = Transform(1, 1, ReferenceFrameEpoch.Observation, 52.5, 13.4, gpsTime);

            Assert.Equal((2024.5, 2020.0), (result.sourceEpochUsed, result.targetEpochUsed));
            // Eurasia moves Berlin about 15 mm a year north and 20 mm east; this goes 4.5 years back.
            Assert.InRange((52.5 - result.destL) * 111195 / 4.5, 0.014, 0.017);
            // Dividing by the 4.5 years between the epochs gives the drift per year in metres.
            Assert.InRange((13.4 - result.destG) * 111195 * Math.Cos(52.5 * Math.PI / 180) / 4.5, 0.018, 0.021);
        }

        [Fact]
        public void AnUnknownFrameFails()
        {
            // Frame 99 is unknown, so the result carries NaN instead of the input position.
            TransformationResult result = Transform(99, 1, ReferenceFrameEpoch.Reference, 52.5, 13.4);

            Assert.False(result.success);
            Assert.True(double.IsNaN(result.destL));
        }

        [Fact]
        public void AWrongGeoidExtensionOrAMissingFileIsRefused()
        {
            ITransformationFactory factory = Host.Factory();
            string missing = Path.Combine(Host.GeoData, "Missing.ggf");

            // Only the extension is checked here, so the .lst file is refused even though it
            // exists.
            Assert.Throws<ArgumentException>(() => factory.ValidateGeoidFileExtension(Path.Combine(Host.GeoData, "CoordSystemFiles.lst")));
            Assert.Throws<FileNotFoundException>(() => factory.ValidateGeoidFileExists(missing));
            // Initializing from a missing file reports false instead of throwing.
            Assert.False(factory.InitializeGeoidTransformer(missing));
        }

        [Fact]
        public void ALoadedGeoidGivesItsNameFlagAndUndulation()
        {
            ITransformationFactory factory = Host.Factory();
            string geoidFile = Path.Combine(Host.GeoData, "SampleGeoid.ggf");
            // Both checks must pass without throwing for the sample before it is loaded.
            factory.ValidateGeoidFileExtension(geoidFile);
            factory.ValidateGeoidFileExists(geoidFile);

            Assert.True(factory.InitializeGeoidTransformer(geoidFile));
            Assert.Equal("GeoData sample geoid", factory.GetGeoidModelName());
            Assert.True(factory.IsGeoidModelWGS84Based());
            factory.Initialize(52, 13, 1, ReferenceFrameEpoch.UserDefined, 2024.5, 1, ReferenceFrameEpoch.UserDefined, 2024.5, TectonicPlate.NoPlate);
            // The sample gives 43.1 at 52°, 13° and 42.25 at 52.25°, 13.5°, while latitude 56°
            // gives NaN, checked to 6 decimal places.
            Assert.Equal(43.1, factory.Transform(1, 2024.5, 52, 13, 0, 0).geoidUndulation, 6);
            Assert.Equal(42.25, factory.Transform(1, 2024.5, 52.25, 13.5, 0, 0).geoidUndulation, 6);
            Assert.True(double.IsNaN(factory.Transform(1, 2024.5, 56, 13, 0, 0).geoidUndulation));
        }
    }
}
