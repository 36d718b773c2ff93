/*
 * Adapts a time-dependent coordinate transformation engine to the driver's ITransformationFactory
 * interface. The constructor builds one CoordinateTransformation from a geodata folder and two
 * database files, and every later call goes through that shared object, so frames and plate set by
 * Initialize stay on it. The nested TectonicPlateMapping converts plates between the driver's enum
 * and the engine's enum in both directions, while Initialize converts epoch modes by member name.
 * Initialize and five lookup methods check on every call that the geodata folder exists and return
 * null or -1 if not; the geoid, neighbour, ISO and Transform methods do not check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TDDTransformation;
using Brimeto.Ssi.DriverCommon;

namespace TransformationFactory
{
    public class TransformationFactory : Brimeto.Ssi.DriverCommon.Interfaces.Gnss.ITransformationFactory
    {
        /// <summary>
        /// Used only by the Directory.Exists checks; the engine is given the same path in the
        /// constructor.
        /// </summary>
        private readonly string _geoDataFolderPath;
        /// <summary>
        /// A two-way table between the driver's plate enum (key) and the engine's plate enum
        /// (value): MapKeyToValue is used going into the engine, MapValueToKey on results coming
        /// back, so a plate missing from Fill cannot be converted either way.
        /// </summary>
        private class TectonicPlateMapping : MappingTable<TectonicPlateMapping, Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate, TectonicPlate>
        {
            /// <summary>
            /// Named members are paired one by one, so each pair stays correct even if the two
            /// enums number those members differently.
            /// </summary>
            protected override void Fill()
            {
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Antartica, TectonicPlate.Antartica);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Eurasia, TectonicPlate.Eurasia);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Nubia, TectonicPlate.Nubia);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Somalia, TectonicPlate.Somalia);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.India, TectonicPlate.India);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Australia, TectonicPlate.Australia);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Pacific, TectonicPlate.Pacific);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.NortAmerica, TectonicPlate.NortAmerica);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.SouthAmerica, TectonicPlate.SouthAmerica);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Caribbean, TectonicPlate.Caribbean);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Arabia, TectonicPlate.Arabia);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Philipinne, TectonicPlate.Philipinne);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Cocos, TectonicPlate.Cocos);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Nazca, TectonicPlate.Nazca);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Scotia, TectonicPlate.Scotia);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.LamonosovRidge, TectonicPlate.LamonosovRidge);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.MedianValley, TectonicPlate.MedianValley);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.AntarcticPlate2, TectonicPlate.AntarcticPlate2);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.GalapagosPlate2, TectonicPlate.GalapagosPlate2);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.AfricaPlate2, TectonicPlate.AfricaPlate2);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.NorthAmericaPlate2, TectonicPlate.NorthAmericaPlate2);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.SouthAmericaPlate2, TectonicPlate.SouthAmericaPlate2);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.JuanFernadez, TectonicPlate.JuanFernadez);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.EastAustralia, TectonicPlate.EastAustralia);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.KermadecTonga, TectonicPlate.KermadecTonga);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.LarkinBasin, TectonicPlate.LarkinBasin);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.LordHowe, TectonicPlate.LordHowe);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Manus, TectonicPlate.Manus);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.NewGuineaNew, TectonicPlate.NewGuineaNew);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Niuafo_o, TectonicPlate.Niuafo_o);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.NorthwestNewZealand, TectonicPlate.NorthwestNewZealand);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Rennell, TectonicPlate.Rennell);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Rivera, TectonicPlate.Rivera);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Sandwich, TectonicPlate.Sandwich);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.ScotiaSea, TectonicPlate.ScotiaSea);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.SouthChile, TectonicPlate.SouthChile);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.SoutheastAfrica, TectonicPlate.SoutheastAfrica);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.SouthwestPacific, TectonicPlate.SouthwestPacific);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.T, TectonicPlate.T);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.ValuFaL, TectonicPlate.ValuFaL);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Westmorland, TectonicPlate.Westmorland);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Woodlark, TectonicPlate.Woodlark);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.Yap, TectonicPlate.Yap);
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.JuandeFuca, TectonicPlate.JuandeFuca);
                // Pairs the ten values 45 to 54 by plain cast, which holds only if both enums use
                // the same numbers there; for example 50 is mapped to (TectonicPlate)50 on both
                // sides.
                for (int plateNumber = 45; plateNumber <= 54; plateNumber++)
                {
                    Add((Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate)plateNumber, (TectonicPlate)plateNumber);
                }
                Add(Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate.NoPlate, TectonicPlate.NoPlate);
                // Adds two more numeric pairs, 55 and 56, by the same cast rule as the loop above.
                for (int plateNumber = 55; plateNumber <= 56; plateNumber++)
                {
                    Add((Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate)plateNumber, (TectonicPlate)plateNumber);
                }
            }
        }

        /// <summary>
        /// The single engine instance; Initialize stores frames and plate on it, and every other
        /// method queries or transforms through it.
        /// </summary>
        TDDTransformation.CoordinateTransformation coordinateTransformation;

        /// <summary>
        /// Initializes a new instance of the transformation factory.
        /// </summary>
        /// <param name="geoDataPath">The geo data path.</param>
        /// <param name="databaseFilePath">The database file path.</param>
        /// <param name="tddFilePath">The TDD file path.</param>
        public TransformationFactory(string geoDataPath, string databaseFilePath, string tddFilePath)
        {
            _geoDataFolderPath = geoDataPath;
            // The engine is created here even when the folder does not exist; the folder checks
            // happen later, per call.
            coordinateTransformation = new CoordinateTransformation(geoDataPath, databaseFilePath, tddFilePath);
        }

        /// <summary>
        /// Builds source and target frame definitions, sets them with the mapped plate on the
        /// engine, computes parameters at the given position, then converts the engine's result to
        /// the interface's types. Returns null when the folder is missing, when the engine returns
        /// null, or when none of Source, Target and SourceGlobal is present.
        /// </summary>
        public Brimeto.Ssi.DriverCommon.Interfaces.Gnss.TransformationParameters Initialize(double latitude, double longitude, int sourceFrameID, Brimeto.Ssi.Interfaces.Gnss.Rtk.ReferenceFrameEpoch sourceEpochMode, double userSourceEpoch, int targetFrameID, Brimeto.Ssi.Interfaces.Gnss.Rtk.ReferenceFrameEpoch targetEpochMode, double userTargetEpoch, Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate tectonicPlate)
        {
            // This check comes before the enum parsing below, so a missing folder returns null
            // without any Enum.Parse exception.
            if (Directory.Exists(_geoDataFolderPath) == false)
                return null;

            // Enum.Parse looks up the driver's epoch mode by its name, so both epoch enums must
            // share member names; a name missing from RefrenceFrameEpoch makes Enum.Parse throw
            // ArgumentException.
            var source = new ReferenceFrameDefinition
            {
                SystemId = sourceFrameID,
                Epoch = userSourceEpoch,
                ReferenceEpoch = (TDDTransformation.RefrenceFrameEpoch)Enum.Parse(typeof(TDDTransformation.RefrenceFrameEpoch), sourceEpochMode.ToString()),
            };

            var target = new ReferenceFrameDefinition
            {
                SystemId = targetFrameID,
                Epoch = userTargetEpoch,
                ReferenceEpoch = (TDDTransformation.RefrenceFrameEpoch)Enum.Parse(typeof(TDDTransformation.RefrenceFrameEpoch), targetEpochMode.ToString()),
            };
            // Frames and plate are set on the engine first; the parameter call that follows
            // receives only the position.
            coordinateTransformation.SetSourceAndTargetReferenceFrames(source, target, TectonicPlateMapping.Map.MapKeyToValue(tectonicPlate));

            TransformationParameters @params = coordinateTransformation.InitializeTimeDependentTransformation(latitude, longitude);
            if (@params == null)
                return null;

            // A null is returned only when all three parts are null; if any one exists, a result
            // is built.
            if ((@params.Source == null) && (@params.Target == null) && (@params.SourceGlobal == null))
                return null;

            // Each part is copied only when present, so with only Target set the result carries
            // Target and leaves Source and SourceGlobal unset.
            Brimeto.Ssi.DriverCommon.Interfaces.Gnss.TransformationParameters transformationParameters = new Brimeto.Ssi.DriverCommon.Interfaces.Gnss.TransformationParameters();
            if (@params.Source != null)
            {
                transformationParameters.Source = ToReferenceSystemParams(@params.Source);
            }

            if (@params.Target != null)
            {
                transformationParameters.Target = ToReferenceSystemParams(@params.Target);
            }

            if (@params.SourceGlobal != null)
            {
                transformationParameters.SourceGlobal = ToReferenceSystemParams(@params.SourceGlobal);
            }

            // The plate is read back from the engine's parameters rather than taken from the
            // tectonicPlate argument.
            transformationParameters.TectonicPlate = TectonicPlateMapping.Map.MapValueToKey(@params.TectonicPlate);
            return transformationParameters;
        }

        /// <summary>
        /// Copies five fields one to one; it has no null check, so callers test the engine part for
        /// null before calling it.
        /// </summary>
        private static Brimeto.Ssi.DriverCommon.Interfaces.Gnss.ReferenceSystemParams ToReferenceSystemParams(ReferenceSystem referenceSystem)
        {
            return new Brimeto.Ssi.DriverCommon.Interfaces.Gnss.ReferenceSystemParams
            {
                ReferenceFrameId = referenceSystem.ReferenceFrameId,
                ReferenceFrameName = referenceSystem.ReferenceFrameName,
                ReferenceGlobalEpsgId = referenceSystem.ReferenceGlobalEpsgId,
                ReferenceISOId = referenceSystem.ReferenceISOId,
                ReferenceEpoch = referenceSystem.ReferenceEpoch
            };
        }

        /// <summary>
        /// Gets the epoch of the reference frame.
        /// </summary>
        /// <param name="referenceFrameID">The reference frame ID.</param>
        public double GetReferenceEpoch(int referenceFrameID)
        {
            // -1 marks a missing geodata folder; otherwise the engine's value is returned as is.
            if (Directory.Exists(_geoDataFolderPath) == false)
                return -1;

            return coordinateTransformation.GetReferenceFrameEpoch(referenceFrameID);
        }

        /// <summary>
        /// Gets the global coordinate system's id of the requested reference system.
        /// </summary>
        /// <param name="referenceFrameID">The reference frame ID.</param>
        public int GetGlobalEpsgId(int referenceFrameID)
        {
            // Like GetReferenceEpoch, a missing folder yields -1 before the engine is asked.
            if (Directory.Exists(_geoDataFolderPath) == false)
                return -1;

            return coordinateTransformation.GetTargetGlobalEpsgId(referenceFrameID);
        }

        /// <summary>
        /// Gets the reference frame ID from global epsg identifier.
        /// </summary>
        /// <param name="epsgId">The epsg id.</param>
        public int GetReferenceFrameIDFromGlobalEpsgId(int epsgId)
        {
            if (Directory.Exists(_geoDataFolderPath) == false)
                return -1;

            return coordinateTransformation.GetReferenceFrameIDFromGlobalEpsgId(epsgId);
        }

        /// <summary>
        /// Gets the reference frame identifier from iso identifier.
        /// </summary>
        /// <param name="isoId">The iso identifier.</param>
        public int GetReferenceFrameIDFromISOId(int isoId)
        {
            if (Directory.Exists(_geoDataFolderPath) == false)
                return -1;

            return coordinateTransformation.GetReferenceFrameIDFromISOId(isoId);
        }

        /// <summary>
        /// get the name of the reference system
        /// </summary>
        /// <param name="referenceFrameId">The reference frame id.</param>
        public string GetReferenceName(int referenceFrameId)
        {
            if (Directory.Exists(_geoDataFolderPath) == false)
                return null;

            // The id is passed by ref, but referenceFrameId is a by-value parameter, so any change
            // the engine makes reaches only this local copy and never the caller.
            return coordinateTransformation.GetReferenceName(ref referenceFrameId);
        }

        /// <summary>
        /// Gets the tectonic plates neighbouring the given position.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <param name="height">The height.</param>
        public IEnumerable<Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate> GetTectonicPlateNeighbours(in double latitude, in double longitude, in double height)
        {
            // No folder check is made here, unlike the reference frame lookups.
            IList<TectonicPlate> tectonicPlates = coordinateTransformation.GetTectonicPlateNeighbours(new Coordinates(latitude, longitude, height));
            // Each engine plate is mapped back to the driver's enum, and ToList builds the whole
            // list now rather than on enumeration.
            return tectonicPlates.Select(p => TectonicPlateMapping.Map.MapValueToKey(p)).ToList();
        }

        /// <summary>
        /// Sets the geoid grid file used by the transformation.
        /// </summary>
        /// <param name="geoidGridFileFullPath">The full path of the geoid grid file.</param>
        public bool InitializeGeoidTransformer(string geoidGridFileFullPath)
        {
            // Returns the engine's bool as is; the folder check is not applied to geoid setup.
            return coordinateTransformation.SetGeoid(geoidGridFileFullPath);
        }

        /// <summary>
        /// Determines whether the geoid model is WGS84 based.
        /// </summary>
        /// <returns>true - WGS84 based model; false - other.</returns>
        public bool IsGeoidModelWGS84Based()
        {
            return coordinateTransformation.IsGeoidModelWGS84Based();
        }

        /// <summary>
        /// Nothing is returned; whatever the engine does when the extension is not accepted reaches
        /// the caller unchanged.
        /// </summary>
        public void ValidateGeoidFileExtension(string value)
        {
            coordinateTransformation.ValidateGeoidFileExtension(value);
        }

        public void ValidateGeoidFileExists(string value)
        {
            coordinateTransformation.ValidateGeoidFileExists(value);
        }

        public string GetGeoidModelName()
        {
            return coordinateTransformation.GetGeoidModelName();
        }
        /// <summary>
        /// Passes straight to the engine with no folder check, unlike GetReferenceFrameIDFromISOId.
        /// </summary>
        public int GetISOId(int systemId)
        {
            return coordinateTransformation.GetISOID(systemId);
        }

        /// <summary>
        /// Transforms the given coordinates from the source reference frame.
        /// </summary>
        public Brimeto.Ssi.DriverCommon.Interfaces.Gnss.TransformationResult Transform(int sourceFrameID, in double srcEpoch, in double srcL, in double srcG, in double srcH, long gpsTime)
        {
            // The result starts as a failure with NaN outputs, so any field the engine does not
            // fill stays NaN.
            Brimeto.Ssi.DriverCommon.Interfaces.Gnss.TransformationResult result = default(Brimeto.Ssi.DriverCommon.Interfaces.Gnss.TransformationResult);
            result.success = false;
            result.destL = double.NaN;
            result.destG = double.NaN;
            result.destH = double.NaN;
            result.geoidUndulation = double.NaN;
            result.sourceEpochUsed = srcEpoch;
            result.targetEpochUsed = -1;

            // srcL and srcG become the Coordinates' latitude and longitude; only the source frame
            // and epoch are given, and the GPS time is passed through unchanged.
            TransformationResult transformed = coordinateTransformation.Transform(new Coordinates(srcL, srcG, srcH), new ReferenceFrameDefinition { Epoch = srcEpoch, SystemId = sourceFrameID }, gpsTime);
            // Coordinates and undulation are filled independently: with coordinates but no
            // undulation, destL, destG and destH are set and geoidUndulation stays NaN.
            if (transformed.HasTransformedCoordinates)
            {
                result.destL = transformed.Coordinates.Latitude;
                result.destG = transformed.Coordinates.Longitude;
                result.destH = transformed.Coordinates.Height;
            }

            if (transformed.HasGeoidUndulation)
            {
                result.geoidUndulation = transformed.GeoidUndulation;
            }

            // Both epochs are taken from the engine result whatever the Has flags say.
            result.sourceEpochUsed = transformed.SourceReferenceFrameEpoch;
            result.targetEpochUsed = transformed.Epoch;
            // success depends only on Error, not on the Has flags, so filled coordinates alone do
            // not mean success.
            result.success = transformed.Error == TDDTransformationError.NoError;
            return result;
        }

        /// <summary>
        /// The explicit interface member forwards to the public method, so calls through
        /// ITransformationFactory and through this class run the same code.
        /// </summary>
        Brimeto.Ssi.DriverCommon.Interfaces.Gnss.TransformationResult Brimeto.Ssi.DriverCommon.Interfaces.Gnss.ITransformationFactory.Transform(int sourceFrameID, in double srcEpoch, in double srcL, in double srcG, in double srcH, long gpsTime)
        {
            return this.Transform(sourceFrameID, srcEpoch, srcL, srcG, srcH, gpsTime);
        }

        /// <summary>
        /// Forwards with the in arguments unchanged to the public method, keeping both call paths
        /// on one implementation.
        /// </summary>
        IEnumerable<Brimeto.Ssi.Interfaces.Gnss.Rtk.TectonicPlate> Brimeto.Ssi.DriverCommon.Interfaces.Gnss.ITransformationFactory.GetTectonicPlateNeighbours(in double latitude, in double longitude, in double height)
        {
            return this.GetTectonicPlateNeighbours(in latitude, in longitude, in height);
        }
    }
}
