/*
 * Defines licence tiers as a chain in which each tier includes the tier it is based on, and
 * provides the three fixed tiers Upload, Print and Full, each built on the one before.
 */
using System;
using prirotra.DotNet;

namespace Ralvirix.Environment
{
    public class License: IHasId<string>
    {
        public string Id { get; }
        public string Name { get; }
        public string SplashPath { get; }
        protected License _BasedOn;

        public License(string id, string name, License basedOn, string splashPath)
        {
            Id = id;
            Name = name;
            _BasedOn = basedOn;
            SplashPath = splashPath;
        }

        /// <summary>
        /// Walks the base chain by reference comparison. FULL.Has(UPLOAD) checks FULL, then PRINT,
        /// then UPLOAD and returns true, while UPLOAD.Has(FULL) reaches a null base and returns
        /// false.
        /// </summary>
        public bool Has(License license)
        {
            if(license == this)
            {
                return true;
            }
            return _BasedOn != null && _BasedOn.Has(license);
        }
    }

    public static class Licenses
    {
        public static readonly License UPLOAD = new License("upload", "Upload", null, "/Assets/SplashUpload.png");
        public static readonly License PRINT = new License("print", "Print", UPLOAD, "/Assets/SplashPrint.png");
        public static readonly License FULL = new License("full", "Full", PRINT, "/Assets/SplashDesign.png");

        public const int PRINT_ID = 0;
        public const int FULL_ID = 1;
        public const int AXIOPRISA_ID = 2;
        public const int ORTHODONTIA_SOCKET_ID = 3;
        public const int ONE_CLICK_ID = 4;
        public const int AI_PREP_ID = 5;
        public const int XSNAP_ID = 6;
        /// <summary>
        /// ID_COUNT equals the number of id constants, which run from 0 to 6.
        /// </summary>
        public const int ID_COUNT = 7;
    }
}
