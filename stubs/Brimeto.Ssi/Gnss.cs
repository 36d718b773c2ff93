// Stand-in for the Brimeto precision SDK: the GNSS transformation interface that the host calls on
// a driver, and the types it carries.
using System.Collections.Generic;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;

namespace Brimeto.Ssi.DriverCommon.Interfaces.Gnss
{
    /// <summary>
    /// Frame look-ups, time-dependent datum transformation, tectonic plates and geoid model.
    /// </summary>
    public interface ITransformationFactory
    {
        /// <summary>Sets up the transformation between two frames near a position.</summary>
        TransformationParameters Initialize(double latitude, double longitude, int sourceFrameID, ReferenceFrameEpoch sourceEpochMode, double userSourceEpoch, int targetFrameID, ReferenceFrameEpoch targetEpochMode, double userTargetEpoch, TectonicPlate tectonicPlate);

        /// <summary>Gets the epoch of the reference frame.</summary>
        double GetReferenceEpoch(int referenceFrameID);

        /// <summary>Gets the global EPSG id of the reference frame.</summary>
        int GetGlobalEpsgId(int referenceFrameID);

        /// <summary>Gets the reference frame id of a global EPSG id.</summary>
        int GetReferenceFrameIDFromGlobalEpsgId(int epsgId);

        /// <summary>Gets the reference frame id of an ISO id.</summary>
        int GetReferenceFrameIDFromISOId(int isoId);

        /// <summary>Gets the name of the reference frame.</summary>
        string GetReferenceName(int referenceFrameId);

        /// <summary>Gets the tectonic plates neighbouring a position.</summary>
        IEnumerable<TectonicPlate> GetTectonicPlateNeighbours(in double latitude, in double longitude, in double height);

        /// <summary>Loads the geoid grid file.</summary>
        bool InitializeGeoidTransformer(string geoidGridFileFullPath);

        /// <summary>Tells whether the geoid model is WGS84 based.</summary>
        bool IsGeoidModelWGS84Based();

        /// <summary>Throws when the geoid file has another extension.</summary>
        void ValidateGeoidFileExtension(string value);

        /// <summary>Throws when the geoid file does not exist.</summary>
        void ValidateGeoidFileExists(string value);

        /// <summary>Gets the geoid model's name.</summary>
        string GetGeoidModelName();

        /// <summary>Gets the ISO id of the reference frame.</summary>
        int GetISOId(int systemId);

        /// <summary>Transforms a position from the source frame to the target frame.</summary>
        TransformationResult Transform(int sourceFrameID, in double srcEpoch, in double srcL, in double srcG, in double srcH, long gpsTime);
    }

    /// <summary>
    /// The frames and the plate of a time-dependent transformation.
    /// </summary>
    public class TransformationParameters
    {
        /// <summary>Gets or sets the source frame.</summary>
        public ReferenceSystemParams Source { get; set; }

        /// <summary>Gets or sets the target frame.</summary>
        public ReferenceSystemParams Target { get; set; }

        /// <summary>Gets or sets the source's global frame.</summary>
        public ReferenceSystemParams SourceGlobal { get; set; }

        /// <summary>Gets or sets the plate used.</summary>
        public TectonicPlate TectonicPlate { get; set; }
    }

    /// <summary>
    /// One reference frame.
    /// </summary>
    public class ReferenceSystemParams
    {
        /// <summary>Gets or sets the frame id.</summary>
        public int ReferenceFrameId { get; set; }

        /// <summary>Gets or sets the frame name.</summary>
        public string ReferenceFrameName { get; set; }

        /// <summary>Gets or sets the global EPSG id.</summary>
        public int ReferenceGlobalEpsgId { get; set; }

        /// <summary>Gets or sets the ISO id.</summary>
        public int ReferenceISOId { get; set; }

        /// <summary>Gets or sets the frame's reference epoch.</summary>
        public double ReferenceEpoch { get; set; }
    }

    /// <summary>
    /// The result of a transformation.
    /// </summary>
    public struct TransformationResult
    {
        /// <summary>Whether the transformation succeeded.</summary>
        public bool success;

        /// <summary>Target latitude in degrees.</summary>
        public double destL;

        /// <summary>Target longitude in degrees.</summary>
        public double destG;

        /// <summary>Target height in metres.</summary>
        public double destH;

        /// <summary>Geoid undulation in metres.</summary>
        public double geoidUndulation;

        /// <summary>Source epoch used.</summary>
        public double sourceEpochUsed;

        /// <summary>Target epoch used.</summary>
        public double targetEpochUsed;
    }
}

namespace Brimeto.Ssi.Interfaces.Gnss.Rtk
{
    /// <summary>
    /// How a frame's epoch is chosen.
    /// </summary>
    public enum ReferenceFrameEpoch
    {
        Reference,
        Observation,
        UserDefined
    }

    /// <summary>
    /// Tectonic plates; 45 to 56 have numbers only.
    /// </summary>
    public enum TectonicPlate
    {
        NoPlate, Antartica, Eurasia, Nubia, Somalia, India, Australia, Pacific, NortAmerica, SouthAmerica, Caribbean,
        Arabia, Philipinne, Cocos, Nazca, Scotia, LamonosovRidge, MedianValley, AntarcticPlate2, GalapagosPlate2, AfricaPlate2,
        NorthAmericaPlate2, SouthAmericaPlate2, JuanFernadez, EastAustralia, KermadecTonga, LarkinBasin, LordHowe, Manus, NewGuineaNew, Niuafo_o,
        NorthwestNewZealand, Rennell, Rivera, Sandwich, ScotiaSea, SouthChile, SoutheastAfrica, SouthwestPacific, T, ValuFaL,
        Westmorland, Woodlark, Yap, JuandeFuca
    }
}
