/*
 * Names the licensed product, the activation outcomes with codes 1 to 6, and the licence fields;
 * ProductLicense is a plain holder of those three settable fields.
 */
using System;

namespace OBRAZO.LicenseActivation
{
    public enum Products : ushort
    {
        MyoDAQ = 1
    }

    public enum LicenseActivationStatus
    {
        LicenseOk = 1,
        LicenseAlreadyActivated = 2,
        LicenseNotFound = 3,
        LicenseActivatedOnAnotherMachine = 4,
        InvalidProduct = 5,
        ServerDidNotRespond = 6
    }

    public interface ILicense
    {
        Products Product { get; set; }
        int LicenseVersion { get; set; }
        String LicenseCode { get; set; }
    }

    /// <summary>
    /// A licence code the engine's ValidateLicense accepted, for this product and major version.
    /// </summary>
    public class ProductLicense : ILicense
    {
        public Products Product { get; set; }
        public int LicenseVersion { get; set; }
        /// <summary>
        /// Starts empty, not null, so a new licence has a code string to read.
        /// </summary>
        public String LicenseCode { get; set; } = String.Empty;
    }
}
