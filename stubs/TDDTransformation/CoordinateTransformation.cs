// Small working replacement of the TDDTransformation library (the maker's, not to be had): frame
// look-ups, the 14-parameter time-dependent Helmert transformation with plate rotation, plate
// neighbours and a geoid grid, each computed from the geo data files and the input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TDDTransformation
{
    /// <summary>
    /// Transforms positions between the frames of the geo data files, through the global frame.
    /// </summary>
    public class CoordinateTransformation
    {
        private const double SemiMajorAxis = 6378137.0;
        private const double Flattening = 1 / 298.257222101;
        private const double EccentricitySquared = Flattening * (2 - Flattening);
        private const double MasToRadians = Math.PI / (180 * 3600 * 1000.0);
        private const double DegreesToRadians = Math.PI / 180;

        // T1 T2 T3 are in mm, D in ppb, R1 R2 R3 in mas: these turn them into metres, a scale
        // and radians.
        private static readonly double[] HelmertUnits = { 1e-3, 1e-3, 1e-3, 1e-9, MasToRadians, MasToRadians, MasToRadians };
        private static readonly DateTime GpsTimeStart = new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc);

        private readonly List<ReferenceSystem> frames = new List<ReferenceSystem>();
        private readonly Dictionary<int, HelmertSet> helmertSets = new Dictionary<int, HelmertSet>();
        private readonly List<Plate> plates = new List<Plate>();
        private readonly ReferenceSystem globalFrame;
        private ReferenceFrameDefinition sourceFrame;
        private ReferenceFrameDefinition targetFrame;
        private TectonicPlate tectonicPlate;
        private string geoidModelName;
        private bool geoidModelWgs84Based;

        // South, west, spacing, rows and columns, then the undulations row by row from the south.
        private double[] geoidGrid;

        private sealed record HelmertSet(double Epoch, double[] Values, double[] Rates);

        private sealed record Plate(TectonicPlate Name, double[] Rates, double[] Box)
        {
            // The box is south, west, north, east in degrees.
            public bool Holds(double latitude, double longitude)
            {
                return latitude >= Box[0] && longitude >= Box[1] && latitude <= Box[2] && longitude <= Box[3];
            }
        }

        /// <summary>
        /// Reads the frame database and the time-dependent transformation database; a missing file
        /// leaves its part empty.
        /// </summary>
        public CoordinateTransformation(string geoDataPath, string databaseFilePath, string tddFilePath)
        {
            foreach (XElement frame in Elements(databaseFilePath, "Frame"))
            {
                var system = new ReferenceSystem
                {
                    ReferenceFrameId = (int)frame.Attribute("Id"),
                    ReferenceFrameName = (string)frame.Attribute("Name"),
                    ReferenceGlobalEpsgId = (int)frame.Attribute("EpsgId"),
                    ReferenceISOId = (int)frame.Attribute("IsoId"),
                    ReferenceEpoch = (double)frame.Attribute("Epoch"),
                };
                frames.Add(system);
                if ((bool?)frame.Attribute("Global") == true)
                {
                    globalFrame = system;
                }
            }

            foreach (XElement set in Elements(tddFilePath, "Helmert"))
            {
                helmertSets[(int)set.Attribute("Frame")] = new HelmertSet((double)set.Attribute("Epoch"), Numbers((string)set.Attribute("Values")), Numbers((string)set.Attribute("Rates")));
            }

            foreach (XElement plate in Elements(tddFilePath, "Plate"))
            {
                plates.Add(new Plate(Enum.Parse<TectonicPlate>((string)plate.Attribute("Name")), Numbers((string)plate.Attribute("Rates")), Numbers((string)plate.Attribute("Box"))));
            }
        }

        private static IEnumerable<XElement> Elements(string path, string name)
        {
            return File.Exists(path) ? XDocument.Load(path).Root.Elements(name) : Enumerable.Empty<XElement>();
        }

        private static double[] Numbers(string text)
        {
            return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        }

        private ReferenceSystem Find(int referenceFrameId)
        {
            return frames.FirstOrDefault(f => f.ReferenceFrameId == referenceFrameId);
        }

        /// <summary>Gets the frame's reference epoch, or -1 for an unknown frame.</summary>
        public double GetReferenceFrameEpoch(int referenceFrameId)
        {
            return Find(referenceFrameId)?.ReferenceEpoch ?? -1;
        }

        /// <summary>Gets the frame's EPSG id, or -1 for an unknown frame.</summary>
        public int GetTargetGlobalEpsgId(int referenceFrameId)
        {
            return Find(referenceFrameId)?.ReferenceGlobalEpsgId ?? -1;
        }

        /// <summary>Gets the frame's ISO id, or -1 for an unknown frame.</summary>
        public int GetISOID(int referenceFrameId)
        {
            return Find(referenceFrameId)?.ReferenceISOId ?? -1;
        }

        /// <summary>Gets the frame's name, or null for an unknown frame.</summary>
        public string GetReferenceName(ref int referenceFrameId)
        {
            return Find(referenceFrameId)?.ReferenceFrameName;
        }

        /// <summary>Gets the id of the frame with the EPSG id, or -1.</summary>
        public int GetReferenceFrameIDFromGlobalEpsgId(int epsgId)
        {
            return frames.FirstOrDefault(f => f.ReferenceGlobalEpsgId == epsgId)?.ReferenceFrameId ?? -1;
        }

        /// <summary>Gets the id of the frame with the ISO id, or -1.</summary>
        public int GetReferenceFrameIDFromISOId(int isoId)
        {
            return frames.FirstOrDefault(f => f.ReferenceISOId == isoId)?.ReferenceFrameId ?? -1;
        }

        /// <summary>
        /// Keeps the source and target frames and the plate for the transformations that follow.
        /// </summary>
        public void SetSourceAndTargetReferenceFrames(ReferenceFrameDefinition source, ReferenceFrameDefinition target, TectonicPlate plate)
        {
            sourceFrame = source;
            targetFrame = target;
            tectonicPlate = plate;
        }

        /// <summary>
        /// Gets the frames and the plate used near the position, or null before the frames are set.
        /// </summary>
        public TransformationParameters InitializeTimeDependentTransformation(double latitude, double longitude)
        {
            if (targetFrame == null)
                return null;

            return new TransformationParameters
            {
                Source = Find(sourceFrame.SystemId),
                Target = Find(targetFrame.SystemId),
                SourceGlobal = globalFrame,
                TectonicPlate = PlateUsed(latitude, longitude),
            };
        }

        // The plate set, or for NoPlate the first plate whose box holds the position.
        private TectonicPlate PlateUsed(double latitude, double longitude)
        {
            if (tectonicPlate != TectonicPlate.NoPlate)
                return tectonicPlate;

            return GetTectonicPlateNeighbours(new Coordinates(latitude, longitude, 0)).FirstOrDefault();
        }

        /// <summary>
        /// Gets every plate whose box holds the position, in the file's order.
        /// </summary>
        public IList<TectonicPlate> GetTectonicPlateNeighbours(Coordinates position)
        {
            return plates.Where(p => p.Holds(position.Latitude, position.Longitude)).Select(p => p.Name).ToList();
        }

        /// <summary>
        /// Transforms the position from the source frame at its epoch to the target frame set
        /// last, at the epoch its mode gives.
        /// </summary>
        public TransformationResult Transform(Coordinates position, ReferenceFrameDefinition source, long gpsTime)
        {
            var result = new TransformationResult { SourceReferenceFrameEpoch = source.Epoch, Epoch = -1, Error = TDDTransformationError.FramesNotSet };
            if (targetFrame == null)
                return result;

            result.Epoch = TargetEpoch(gpsTime);
            if (IsKnown(source.SystemId) == false || IsKnown(targetFrame.SystemId) == false)
            {
                result.Error = TDDTransformationError.UnknownFrame;
                return result;
            }

            double[] global = Helmert(ToGeocentric(position), source.SystemId, source.Epoch, -1);
            TectonicPlate used = PlateUsed(position.Latitude, position.Longitude);
            Plate plate = plates.FirstOrDefault(p => p.Name == used);
            if (plate != null)
            {
                double angle = MasToRadians * (result.Epoch - source.Epoch);
                global = Apply(global, new[] { 0, 0, 0, 0, plate.Rates[0] * angle, plate.Rates[1] * angle, plate.Rates[2] * angle });
            }

            result.Coordinates = ToGeodetic(Helmert(global, targetFrame.SystemId, result.Epoch, 1));
            result.Error = TDDTransformationError.NoError;
            if (geoidGrid != null)
            {
                result.GeoidUndulation = Undulation(result.Coordinates);
            }

            return result;
        }

        private double TargetEpoch(long gpsTime)
        {
            switch (targetFrame.ReferenceEpoch)
            {
                case RefrenceFrameEpoch.Reference:
                    return GetReferenceFrameEpoch(targetFrame.SystemId);
                case RefrenceFrameEpoch.Observation:
                    DateTime time = GpsTimeStart.AddMilliseconds(gpsTime);
                    return time.Year + (time - new DateTime(time.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalDays / (DateTime.IsLeapYear(time.Year) ? 366 : 365);
                default:
                    return targetFrame.Epoch;
            }
        }

        // The global frame, or a frame with a Helmert set from it.
        private bool IsKnown(int referenceFrameId)
        {
            return referenceFrameId == globalFrame?.ReferenceFrameId || helmertSets.ContainsKey(referenceFrameId);
        }

        // From the global frame to the frame (sign 1) or back (sign -1) at the epoch; the global
        // frame itself has no set and stays as it is.
        private double[] Helmert(double[] x, int referenceFrameId, double epoch, double sign)
        {
            if (helmertSets.TryGetValue(referenceFrameId, out HelmertSet set) == false)
                return x;

            double[] parameters = new double[7];
            for (int i = 0; i < 7; i++)
            {
                parameters[i] = sign * (set.Values[i] + set.Rates[i] * (epoch - set.Epoch)) * HelmertUnits[i];
            }

            return Apply(x, parameters);
        }

        // X' = X + T + D X + R X, with T in metres, D a scale and the small rotations R in radians.
        private static double[] Apply(double[] x, double[] p)
        {
            return new[]
            {
                x[0] + p[0] + p[3] * x[0] - p[6] * x[1] + p[5] * x[2],
                x[1] + p[1] + p[6] * x[0] + p[3] * x[1] - p[4] * x[2],
                x[2] + p[2] - p[5] * x[0] + p[4] * x[1] + p[3] * x[2],
            };
        }

        private static double[] ToGeocentric(Coordinates position)
        {
            double latitude = position.Latitude * DegreesToRadians;
            double longitude = position.Longitude * DegreesToRadians;
            double n = SemiMajorAxis / Math.Sqrt(1 - EccentricitySquared * Math.Sin(latitude) * Math.Sin(latitude));
            double r = (n + position.Height) * Math.Cos(latitude);
            return new[] { r * Math.Cos(longitude), r * Math.Sin(longitude), (n * (1 - EccentricitySquared) + position.Height) * Math.Sin(latitude) };
        }

        private static Coordinates ToGeodetic(double[] x)
        {
            double p = Math.Sqrt(x[0] * x[0] + x[1] * x[1]);
            double latitude = Math.Atan2(x[2], p * (1 - EccentricitySquared));
            double height = 0;
            for (int i = 0; i < 10; i++)
            {
                double n = SemiMajorAxis / Math.Sqrt(1 - EccentricitySquared * Math.Sin(latitude) * Math.Sin(latitude));
                height = p / Math.Cos(latitude) - n;
                latitude = Math.Atan2(x[2], p * (1 - EccentricitySquared * n / (n + height)));
            }

            return new Coordinates(latitude / DegreesToRadians, Math.Atan2(x[1], x[0]) / DegreesToRadians, height);
        }

        /// <summary>
        /// Loads a geoid grid file; false when it cannot be read.
        /// </summary>
        public bool SetGeoid(string path)
        {
            try
            {
                string[] lines = File.ReadAllLines(path);
                bool wgs84Based = bool.Parse(lines[1]);
                double[] grid = Numbers(string.Join(" ", lines.Skip(2)));
                if (grid.Length != 5 + grid[3] * grid[4])
                    return false;

                geoidModelName = lines[0].Trim();
                geoidModelWgs84Based = wgs84Based;
                geoidGrid = grid;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Gets the loaded geoid model's name, or null.</summary>
        public string GetGeoidModelName()
        {
            return geoidModelName;
        }

        /// <summary>Tells whether the loaded geoid model is WGS84 based.</summary>
        public bool IsGeoidModelWGS84Based()
        {
            return geoidModelWgs84Based;
        }

        /// <summary>Throws an ArgumentException unless the file has the extension .ggf.</summary>
        public void ValidateGeoidFileExtension(string path)
        {
            if (string.Equals(Path.GetExtension(path), ".ggf", StringComparison.OrdinalIgnoreCase) == false)
                throw new ArgumentException("A geoid file must have the extension .ggf: " + path, nameof(path));
        }

        /// <summary>Throws a FileNotFoundException when the file does not exist.</summary>
        public void ValidateGeoidFileExists(string path)
        {
            if (File.Exists(path) == false)
                throw new FileNotFoundException("The geoid file does not exist: " + path, path);
        }

        // The bilinear undulation at the position, or NaN outside the grid.
        private double Undulation(Coordinates position)
        {
            int rows = (int)geoidGrid[3];
            int columns = (int)geoidGrid[4];
            double row = (position.Latitude - geoidGrid[0]) / geoidGrid[2];
            double column = (position.Longitude - geoidGrid[1]) / geoidGrid[2];
            if (row < 0 || column < 0 || row > rows - 1 || column > columns - 1)
                return double.NaN;

            int south = Math.Min((int)row, rows - 2);
            int west = Math.Min((int)column, columns - 2);
            double up = row - south;
            double east = column - west;
            double Node(int r, int c) => geoidGrid[5 + (south + r) * columns + west + c];
            return (1 - up) * ((1 - east) * Node(0, 0) + east * Node(0, 1)) + up * ((1 - east) * Node(1, 0) + east * Node(1, 1));
        }
    }
}
