using TorvaNia.Configs;

namespace TorvaNia.Base.Services
{
    /// <summary>
    /// The company's switches. HomeController fills them from the company info the server sends.
    /// </summary>
    public static class Features
    {
        public static bool IsEnableRxTransfer { get; set; } = true;
        public static bool IsEnableRxAccount { get; set; } = true;
        public static bool IsEnableGrocery { get; set; } = true;
        public static bool IsEnableAutoRefill { get; set; } = true;
        public static bool IsEnableRefillPickupTime { get; set; } = true;
        public static bool IsOnePatientPerAccount { get; set; }

        /// <summary>
        /// The brand family that is not SynoLin.
        /// </summary>
        public static bool IsPRILALIO => !AppConfigs.IsSynoLin;
    }
}
