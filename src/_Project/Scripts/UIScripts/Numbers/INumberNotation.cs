/*
 * Formatter contract: CanFormatNumber tells whether FormatNumber handles a given double.
 */
namespace _Project.Scripts.UIScripts.Numbers
{
    public interface INumberNotation
    {
        string FormatNumber(double number);
        bool CanFormatNumber(double number);
    }
}
