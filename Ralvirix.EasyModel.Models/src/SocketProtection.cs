/*
 * A named socket protection option with a proposed persistent address. Default is a shared static
 * instance named from the catalogue texts, with the address "default" and IsAny set.
 */
using prirotra.DotNet;
using Ralvirix.EasyModel.Models.Data;
using Ralvirix.Environment.Models;
using Ralvirix.Models.Data;



namespace Ralvirix.EasyModel.Models
{
  public class SocketProtection : NamedBase, IProposesPersistentAdress
  {
    public SocketProtection(string name, string proposedPersistentAdress)
    {
      ProposedPersistentAdress = proposedPersistentAdress;
      Name = name;
    }

    /// <summary>
    /// Settable after construction; Default is the only instance that sets it here.
    /// </summary>
    public bool IsAny { get; set; }

    public static readonly SocketProtection Default = new SocketProtection(CatalogueTexts.SocketProtection_Default, "default") { IsAny = true };


    public string ProposedPersistentAdress { get; }
  }
}
