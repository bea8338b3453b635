/*
 * Defines three modifier key choices: Shift, Ctrl and Alt.
 */
namespace CyveRa
{
    public enum FillModifier
    {
        Shift,
        Ctrl,
        Alt
    }
}
