// Stand-in for the maker's licence check, which is not part of this source and can't be had.
// It always refuses: the Enterprise edition is never granted, by no key, setting or date.
namespace OutlookSyncDb.Licensing
{
    /// <summary>
    /// Die Lizenz der Installation (Platzhalter, der immer ablehnt).
    /// </summary>
    public sealed class LicenseInfo
    {
        /// <summary>
        /// Die einzige Instanz.
        /// </summary>
        public static LicenseInfo UniqueInstance { get; } = new LicenseInfo();

        /// <summary>
        /// Gibt an, ob die Lizenz die Enterprise-Edition ist; hier immer false.
        /// </summary>
        public bool IsEnterpriseEdition => false;
    }
}
