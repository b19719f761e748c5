/*
 * Interaction that offers a set of choices and holds the chosen one.
 */
namespace Ralvirix.Models
{
    public class Choose : InteractionBase
    {
        public string[]? Choices { get; set; }
        public string? Chosen { get; set; }
    }
}
