/*
 * Keeps the app-wide active licence. It starts as the Upload tier, and _SetActive replaces it with
 * whatever licence is passed.
 */
using System;

namespace Ralvirix.Environment.Services
{
    public interface ILicenseService
    {
        License Active { get; }

        void _SetActive(License to);
    }

    public class LicenseService : ILicenseService
    {
        public License Active { get; protected set; } = Licenses.UPLOAD;

        public void _SetActive(License to)
        {
            Active = to;
        }
    }
}
