using prirotra.DotNet;
using prirotra.DotNet.CExport;
using prirotra.Mesh.Sharp;
using Prism.Events;
using Ralvirix.EasyModel.AlignModule.Models.Interfaces;
using Ralvirix.EasyModel.Interfaces;
using Ralvirix.EasyModel.Interfaces.V2;
using Ralvirix.EasyModel.Models.Interfaces;
using Ralvirix.EasyModel.Models.RalvirixMeshProject;
using Ralvirix.EasyModel.Services;
using Ralvirix.EasyModel.Services.ContinuousOperation;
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
