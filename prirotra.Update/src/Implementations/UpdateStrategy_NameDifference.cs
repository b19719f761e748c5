/*
 * An update is needed exactly when the names differ by ordinal, case-sensitive comparison after a
 * 50 ms delay, so "v1.0" and "V1.0" count as different.
 */
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using prirotra.Update.Interfaces;

namespace prirotra.Update.Implementations {
    public class UpdateStrategy_NameDifference< VersionT > : IUpdateStrategy< VersionT > where VersionT : IVersion {

        public async Task< bool > CheckIsUpdateNeededAsync( VersionT pFrom, VersionT pTo ) {
            await Task.Delay( 50 );
            return ( pFrom.Name != pTo.Name );
        }

    }

}
