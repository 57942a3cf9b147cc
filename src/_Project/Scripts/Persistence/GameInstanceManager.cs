/*
 * Holds the current game instance name as a read-only string fixed to the text of InstanceId.Main.
 */
using _Project.Scripts.Persistence.Id;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _Project.Scripts.Persistence
{
    public class GameInstanceManager : MonoBehaviour
    {
        public string CurrentGameInstance { get; } = InstanceId.Main.ToString();
    }
}
