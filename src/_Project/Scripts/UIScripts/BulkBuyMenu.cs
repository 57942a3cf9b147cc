using UnityEngine;

namespace _Project.Scripts.UIScripts
{
    /// <summary>
    /// Marks a menu that offers bulk quantities; Percentages says whether its quantity choices
    /// include the percentage ones.
    /// </summary>
    public class BulkBuyMenu : MonoBehaviour
    {
        [field: SerializeField] public bool Percentages { get; private set; }
    }
}
