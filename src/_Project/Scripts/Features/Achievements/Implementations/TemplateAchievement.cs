/*
 * An achievement with an empty load hook, so nothing here raises its level.
 */
namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class TemplateAchievement : AbstractAchievement
    {
        public override void OnLoad()
        {
        }
    }
}
