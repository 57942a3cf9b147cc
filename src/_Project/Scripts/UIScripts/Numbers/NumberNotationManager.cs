using System.Collections.Generic;
using System.Globalization;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Numbers
{
    /// <summary>
    /// Formats numbers for display in the notation chosen in the gameplay settings, and follows
    /// that setting when it changes.
    /// </summary>
    public class NumberNotationManager : MonoBehaviour
    {
        public static NumberNotationManager Instance { get; private set; }

        private readonly Dictionary<NumberNotationId, INumberNotation> numberNotations = new()
        {
            { NumberNotationId.AA, new AANumberNotation() },
            { NumberNotationId.Scientific, new ScientificNumberNotation() },
            { NumberNotationId.Letters, new LettersNumberNotation() },
            { NumberNotationId.ShortScale, new ShortScaleNumberNotation() }
        };

        private INumberNotation numberNotation;

        private void Awake()
        {
            Instance = this;
            numberNotation = numberNotations[FindObjectOfType<GameplaySettingsManager>().GetNumberNotationId()];
            GameplaySettingsManager.OnNumberNotationChanged += OnNumberNotationChanged;
        }

        private void OnDestroy()
        {
            GameplaySettingsManager.OnNumberNotationChanged -= OnNumberNotationChanged;
        }

        private void OnNumberNotationChanged(NumberNotationId id)
        {
            numberNotation = numberNotations[id];
        }

        /// <summary>
        /// A number the notation does not take, such as one under 1000 in the notations that only
        /// shorten large numbers, is written with the given .NET format instead, e.g. "N0".
        /// </summary>
        public string FormatNumber(double number, string format)
        {
            return numberNotation.CanFormatNumber(number)
                ? numberNotation.FormatNumber(number)
                : number.ToString(format, CultureInfo.CurrentCulture);
        }
    }
}
