/*
 * An achievement with an extended TemplateModel. Its setter discards the given model, its getter
 * returns a new empty model on each call, and loading does nothing.
 */
namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class TemplateDataAchievement : AbstractAchievementDataExtensible<TemplateModel>
    {
        public override void OnLoad()
        {
        }

        public override void SetExtendedModelData(TemplateModel model)
        {
        }

        public override TemplateModel GetExtendedModelData()
        {
            return new TemplateModel();
        }
    }
}
