// The start: an example that stands in for the host (the vendor's SDK, not to be had). It finds the
// driver, creates it with the application's licence and calls its transformation factory.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimeto.Ssi;
using Brimeto.Ssi.DriverCommon.Interfaces.Gnss;
using Brimeto.Ssi.DriverProxy.Gnss.Windows.Bridge;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;

namespace DriverHost
{
    /// <summary>
    /// The application's licence: a synced file is the one of that name in the geo data folder.
    /// </summary>
    internal class FolderLicense : IApplicationLicenseV2
    {
        private readonly string folder;

        public FolderLicense(string folder)
        {
            this.folder = folder;
        }

        public string SyncGeoidFile(string fileName)
        {
            // Path.GetFullPath turns a relative folder into an absolute path; a null result tells
            // the caller that no file of that name is in the folder.
            string path = Path.GetFullPath(Path.Combine(folder, fileName));
            return File.Exists(path) ? path : null;
        }
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Set before any parsing, so that double.TryParse, which here uses the current
            // culture, expects '.' as the decimal separator, and so that the printed numbers use
            // it too.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Arguments 1 to 6 become n[0..5]: source frame, target frame, latitude, longitude,
            // height and source epoch. An argument that fails to parse becomes NaN so that the
            // check below rejects it.
            double[] n = args.Skip(1).Take(6).Select(a => double.TryParse(a, out double value) ? value : double.NaN).ToArray();
            // The length test comes first, so n[0] and n[1] are only indexed once six numbers
            // exist. The frame ids must be whole numbers: "3.5" fails because 3.5 != 3.
            if (args.Length < 7 || args.Length > 8 || n.Any(double.IsNaN) || n[0] != (int)n[0] || n[1] != (int)n[1])
            {
                Console.Error.WriteLine("usage: DriverHost <geoDataFolder> <sourceFrameId> <targetFrameId> <latitude> <longitude> <height> <sourceEpoch> [<geoidFile>]");
                return 1;
            }

            int source = (int)n[0];
            int target = (int)n[1];
            // Single throws unless exactly one type in the driver assembly carries
            // SensorDriverAttribute.
            Type driverType = Assembly.Load("Brimeto.Ssi.Driver.CarpoBased.Driver.SP80").GetTypes().Single(t => t.GetCustomAttribute<SensorDriverAttribute>() != null);
            var information = (IDriverInformation)Activator.CreateInstance(driverType.GetCustomAttribute<SensorDriverAttribute>().DriverInformationType);
            Console.WriteLine($"Driver: {information.DisplayName} {information.Version}, {information.Copyright}, id {information.UniqueId}, licence {information.LicenseName}");

            // With these binding flags, only a non-public instance constructor that takes the
            // licence is matched.
            var driver = (ProxyGnssDriver)Activator.CreateInstance(driverType, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { new FolderLicense(args[0]) }, null);
            ITransformationFactory factory = driver.TransformationFactory;
            // Each frame is looked up and then mapped back through its EPSG and ISO ids, so the
            // printed round-trip ids can be compared with the frame id.
            foreach (int frame in new[] { source, target })
            {
                int epsgId = factory.GetGlobalEpsgId(frame);
                int isoId = factory.GetISOId(frame);
                Console.WriteLine($"Frame {frame}: {factory.GetReferenceName(frame)}, epoch {factory.GetReferenceEpoch(frame)}, EPSG {epsgId} (frame {factory.GetReferenceFrameIDFromGlobalEpsgId(epsgId)}), ISO {isoId} (frame {factory.GetReferenceFrameIDFromISOId(isoId)})");
            }

            Console.WriteLine($"Plate neighbours: {string.Join(", ", factory.GetTectonicPlateNeighbours(n[2], n[3], n[4]))}");
            if (args.Length == 8)
            {
                // Only ArgumentException and FileNotFoundException are caught and printed; any
                // other exception ends the program.
                try
                {
                    // The extension is checked before existence, so a missing file with the wrong
                    // extension is reported as a bad extension.
                    factory.ValidateGeoidFileExtension(args[7]);
                    factory.ValidateGeoidFileExists(args[7]);
                    bool loaded = factory.InitializeGeoidTransformer(args[7]);
                    Console.WriteLine(loaded ? $"Geoid: {factory.GetGeoidModelName()}, WGS84 based {factory.IsGeoidModelWGS84Based()}" : "Geoid: not loaded");
                }
                catch (Exception e) when (e is ArgumentException || e is FileNotFoundException)
                {
                    Console.WriteLine($"Geoid: {e.Message}");
                }
            }

            // The source epoch is user-defined, given by n[5]. The target uses its reference
            // epoch, with 0 passed as the user target epoch.
            TransformationParameters parameters = factory.Initialize(n[2], n[3], source, ReferenceFrameEpoch.UserDefined, n[5], target, ReferenceFrameEpoch.Reference, 0, TectonicPlate.NoPlate);
            // A null result prints "none" instead of the frames.
            Console.WriteLine(parameters == null ? "Parameters: none" : $"Parameters: source {Describe(parameters.Source)}, target {Describe(parameters.Target)}, source global {Describe(parameters.SourceGlobal)}, plate {parameters.TectonicPlate}");

            // The position is passed as n[2], n[3], n[4] with source epoch n[5] and a GPS time of
            // 0.
            TransformationResult result = factory.Transform(source, n[5], n[2], n[3], n[4], 0);
            // The position is printed with nine decimals for the degree values and four for the
            // metre values.
            Console.WriteLine($"Transform: success {result.success}, position {result.destL:F9} {result.destG:F9} {result.destH:F4}, undulation {result.geoidUndulation:F4}, epochs {result.sourceEpochUsed} to {result.targetEpochUsed}");
            return 0;
        }

        private static string Describe(ReferenceSystemParams frame)
        {
            // A null frame is printed as "none".
            return frame == null ? "none" : $"{frame.ReferenceFrameName} (frame {frame.ReferenceFrameId}, EPSG {frame.ReferenceGlobalEpsgId}, ISO {frame.ReferenceISOId}, epoch {frame.ReferenceEpoch})";
        }
    }
}
