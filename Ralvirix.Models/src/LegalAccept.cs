/*
 * Interaction that asks the user to confirm a request and records whether it was accepted.
 */
using Ralvirix.EasyModel.Localization;

namespace Ralvirix.Models
{
    public class LegalAccept : InteractionBase
    {
        public string ConfirmationRequest { get; set; } = "";
        public bool IsAccepted { get; set; }
    }
}
