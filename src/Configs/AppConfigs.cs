namespace TorvaNia.Configs
{
    public enum ApiProductionLevel
    {
        Production,
        Staging,
        Debug
    }

    /// <summary>
    /// Build-time switches of a brand. They are settable properties, not constants, because XAML
    /// reads them through x:Static and the head applies TORVANIA_CONFIG and TORVANIA_API_URL.
    /// </summary>
    public static class AppConfigs
    {
        public static ApiProductionLevel ProductionLevel { get; set; } = ApiProductionLevel.Production;
        public static string ProductionUrl { get; set; } = "https://api.pharmacy-app.example/";
        public static string StagingUrl { get; set; } = "https://staging.pharmacy-app.example/";
        public static string DebugUrl { get; set; } = "https://debug.pharmacy-app.example/";

        public static bool IsSynoLin { get; set; }
        public static bool IsSpecialPatientProfile { get; set; }
        public static bool IsBiometricsEnabled { get; set; } = true;
        public static bool IsEnableVaccineHistory { get; set; } = true;
        public static bool EnableUrbanAirship { get; set; } = true;
        public static bool EnableScheduler { get; set; } = true;
        public static bool EnableFirstNameForRefill { get; set; } = true;
        public static bool BarcodeScannerEnabled { get; set; } = true;
        public static bool EnablePublicKeyPinning { get; set; } = true;
    }
}
