namespace _Project.Scripts.Features.Achievements.Implementations
{
    /// <summary>
    /// Model for the data template. Extra saved fields go here.
    /// </summary>
    public class TemplateModel : BaseAchievementModel
    {
        // Add additional properties here if needed.
    }
}
