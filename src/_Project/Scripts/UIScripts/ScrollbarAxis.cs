/*
 * Two scrollbar directions; Horizontal is the default.
 */
namespace _Project.Scripts.UIScripts
{
    public enum ScrollbarAxis
    {
        Horizontal,
        Vertical
    }
}
