/*
 * A model item holding a single Text string, assigned through SetProperty.
 */
using prirotra.DotNet;

namespace Ralvirix.EasyModel.Models
{
  public class Hint : ModelBase
  {
    private string _Text;
    public string Text
    {
      get { return _Text; }
      set { SetProperty(ref _Text, value); }
    }
  }
}
