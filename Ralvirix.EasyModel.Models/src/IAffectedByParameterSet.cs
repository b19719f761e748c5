using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using Prism.Events;
using Ralvirix.Environment.Models;
using Ralvirix.Models;

namespace Ralvirix.EasyModel.Models
{
    /// <summary>
    /// this class is only used to communicate with additional Input Data. There is a more sophisticated controller, that's out of scope
    /// </summary>
    public interface IAffectedByParameterSet
    {
        void ConsiderParameterSet(RemovableParameterSet p);
    }
}
