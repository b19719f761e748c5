/*
 * Identifies shortcut actions; pointer radius and intensity changes each have separate start and
 * end members.
 */
namespace Ralvirix.UiShared
{
    public enum eShortcut
    {
        UNDO,
        REDO,
        NEXT_STEP,
        PREVIOUS_STEP,
        COMPLETE_STEP,
        RESET_VIEW,
        POINTER_RADIUS_CHANGE_START,
        POINTER_RADIUS_CHANGE_END,
        POINTER_INTENSITY_CHANGE_START,
        POINTER_INTENSITY_CHANGE_END
    }
}
