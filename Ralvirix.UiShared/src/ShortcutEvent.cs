/*
 * Prism aggregator event that is published and subscribed with an eShortcut payload.
 */
using Prism.Events;

namespace Ralvirix.UiShared
{
    public class ShortcutEvent : PubSubEvent<eShortcut>
    {
    }
}
