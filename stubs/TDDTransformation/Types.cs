// Small working replacement of the TDDTransformation library (the maker's, not to be had): the
// types that its callers use.
namespace TDDTransformation
{
    /// <summary>
    /// How a frame's epoch is chosen.
    /// </summary>
    public enum RefrenceFrameEpoch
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

    /// <summary>
    /// What went wrong in a transformation.
    /// </summary>
    public enum TDDTransformationError
    {
        NoError,
        FramesNotSet,
        UnknownFrame
    }

    /// <summary>
    /// A geodetic position: latitude and longitude in degrees, height in metres.
    /// </summary>
    public class Coordinates
    {
        /// <summary>
        /// Initializes a new position.
        /// </summary>
        public Coordinates(double latitude, double longitude, double height)
        {
            Latitude = latitude;
            Longitude = longitude;
            Height = height;
        }

        /// <summary>Gets the latitude.</summary>
        public double Latitude { get; }

        /// <summary>Gets the longitude.</summary>
        public double Longitude { get; }

        /// <summary>Gets the height.</summary>
        public double Height { get; }
    }

    /// <summary>
    /// A frame and how its epoch is chosen.
    /// </summary>
    public class ReferenceFrameDefinition
    {
        /// <summary>Gets or sets the frame id.</summary>
        public int SystemId { get; set; }

        /// <summary>Gets or sets the user's epoch, as a decimal year.</summary>
        public double Epoch { get; set; }

        /// <summary>Gets or sets how the epoch is chosen.</summary>
        public RefrenceFrameEpoch ReferenceEpoch { get; set; }
    }

    /// <summary>
    /// A frame of the database.
    /// </summary>
    public class ReferenceSystem
    {
        /// <summary>Gets or sets the frame id.</summary>
        public int ReferenceFrameId { get; set; }

        /// <summary>Gets or sets the frame name.</summary>
        public string ReferenceFrameName { get; set; }

        /// <summary>Gets or sets the EPSG id.</summary>
        public int ReferenceGlobalEpsgId { get; set; }

        /// <summary>Gets or sets the ISO id.</summary>
        public int ReferenceISOId { get; set; }

        /// <summary>Gets or sets the frame's reference epoch.</summary>
        public double ReferenceEpoch { get; set; }
    }

    /// <summary>
    /// The frames and the plate of a time-dependent transformation.
    /// </summary>
    public class TransformationParameters
    {
        /// <summary>Gets or sets the source frame.</summary>
        public ReferenceSystem Source { get; set; }

        /// <summary>Gets or sets the target frame.</summary>
        public ReferenceSystem Target { get; set; }

        /// <summary>Gets or sets the global frame.</summary>
        public ReferenceSystem SourceGlobal { get; set; }

        /// <summary>Gets or sets the plate used.</summary>
        public TectonicPlate TectonicPlate { get; set; }
    }

    /// <summary>
    /// The result of a transformation.
    /// </summary>
    public class TransformationResult
    {
        /// <summary>Gets or sets the error; NoError on success.</summary>
        public TDDTransformationError Error { get; set; }

        /// <summary>Gets or sets the transformed position, or null.</summary>
        public Coordinates Coordinates { get; set; }

        /// <summary>Gets whether there is a transformed position.</summary>
        public bool HasTransformedCoordinates => Coordinates != null;

        /// <summary>Gets or sets the geoid undulation in metres, or NaN.</summary>
        public double GeoidUndulation { get; set; } = double.NaN;

        /// <summary>Gets whether there is a geoid undulation.</summary>
        public bool HasGeoidUndulation => double.IsNaN(GeoidUndulation) == false;

        /// <summary>Gets or sets the source epoch used.</summary>
        public double SourceReferenceFrameEpoch { get; set; }

        /// <summary>Gets or sets the target epoch used.</summary>
        public double Epoch { get; set; }
    }
}
