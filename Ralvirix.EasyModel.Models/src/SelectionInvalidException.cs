using Ralvirix.Models;
using Ralvirix.Models.Data;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// A seam or selection encloses too little of the mesh to cut along it.
  /// </summary>
  public class SelectionInvalidException : InfoExceptionBase {
    public SelectionInvalidException()
      : base(Dialogues.Exception_SelectionInvalid_Headline, Dialogues.Exception_SelectionInvalid_Desc) { }
  }
}
