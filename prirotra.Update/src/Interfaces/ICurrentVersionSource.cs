/*
 * Supplies the running version's name, which Updater compares against the selected target.
 */
using System.Net.Http.Headers;

namespace prirotra.Update.Interfaces {
    public interface ICurrentVersionSource {

        string GetCurrentVersionName();

    }

}
