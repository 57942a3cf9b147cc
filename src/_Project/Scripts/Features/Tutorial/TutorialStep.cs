/*
 * Data for one tutorial step: its text, two bool predicates and a Gold flag.
 */
using System;

namespace _Project.Scripts.Features.Tutorial
{
    public struct TutorialStep
    {
        public string Title;
        public string Description;
        public Func<bool> CanTrigger;
        public Func<bool> Outdated;
        public bool Gold;
    }
}
