/*
 * Two save targets; Local is 0 and the default.
 */
namespace _Project.Scripts.Persistence
{
    public enum SaveLocation
    {
        Local,
        Global
    }
}
