/*
 * Supplies the running version's name as "v" followed by ApplicationInfo.ProductVersion, so a
 * target named like "v1.2.0" can match it.
 */
using static prirotra.DotNet.Abbreviations;
using prirotra.Update.Interfaces;

namespace prirotra.Update.Implementations {
    public class CurrentVersionSource_EntryAssemblyProductVersion : Interfaces.ICurrentVersionSource {

        public string GetCurrentVersionName() {
            return "v" + ApplicationInfo.ProductVersion;
        }

    }

}
