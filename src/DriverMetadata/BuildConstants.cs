namespace DriverMetadata
{
    /// <summary>
    /// Driver build constants
    /// </summary>
    internal static class BuildConstants
    {
        /// <summary>
        /// Company name
        /// </summary>
        internal const string Manufacturer = "Brimeto Inc.";
        
        /// <summary>
        ///	Driver Type
        /// </summary>
        internal const string ProductName = "Brimeto Precision SDK";

        /// <summary>
        /// Copyright information
        /// </summary>
        internal const string CopyrightNotice = "Copyright (c) 2024, Brimeto Inc.";

        /// <summary>
        /// Driver Version Number
        /// </summary>
        internal const string VersionString = "2025.1.28484.68";
    
        /// <summary>
        /// Assembly Version Number
        /// </summary>
        internal const string AssemblyVersion = "2025.1.28484.68";
    }
}
