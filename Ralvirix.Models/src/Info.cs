/*
 * Interaction that only carries a message, built by InfoExceptionBase.
 */
using System.Resources;
using prirotra.DotNet;
using Ralvirix.Environment;
using Ralvirix.EasyModel.Localization;

namespace Ralvirix.Models
{
    public class Info : InteractionBase
    {
    }
}
