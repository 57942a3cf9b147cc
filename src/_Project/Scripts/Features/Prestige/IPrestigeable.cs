namespace _Project.Scripts.Features.Prestige
{
    public interface IPrestigeable
    {
        /// <summary>
        /// Largest priority executes first.
        /// </summary>
        public int GetPrestigePriority() => 0;
        /// <summary>
        /// Optional hook run for every prestigeable before any OnPrestige call.
        /// </summary>
        public void OnPrePrestige() { }
        public void OnPrestige();
    }
}
