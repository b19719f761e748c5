using prirotra.DotNet;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// An editing tool of an order's editing session; at most one is active at a time.
  /// </summary>
  public abstract class EditToolBase : ModelBase {
    private bool _IsActive;
    public bool IsActive { get => _IsActive; set => SetProperty(ref _IsActive, value); }
  }
}
