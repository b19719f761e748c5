using System;
using Ralvirix.Models;
using Ralvirix.Models.Data;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// The mesh kernel failed to build a part (e.g. a stump); the cause is the inner exception.
  /// </summary>
  public class ExternalCreateFailedException : InfoExceptionBase {
    public ExternalCreateFailedException(Exception inner)
      : base(Dialogues.Exception_ExternalCreateFailed_Headline, Dialogues.Exception_ExternalCreateFailed_Desc, inner) { }
  }
}
