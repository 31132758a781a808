/*
 * The outcomes that LicenceService.Ask maps the server's error code and expiry onto.
 */
namespace midaLio
{
    internal enum LicenceStatus
    {
        NoLicence,
        LicenceValid,
        TrialMode,
        LicenceExpired,
        LicenceRevoked
    }
}
