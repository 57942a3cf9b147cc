/*
 * ScriptableObject asset of HTTP settings: the useDevApi flag chooses which of two serialized base
 * URLs ApiUrl returns, alongside a request timeout value.
 */
using UnityEngine;

namespace _Project.Scripts.Shops.Manager.IGP
{
    [CreateAssetMenu(fileName = "HttpSettings", menuName = "HTTP/CreateHttpSettings", order = 1)]
    public class HttpSettingsEditor : ScriptableObject
    {
        public bool useDevApi;

        public string ApiUrl => useDevApi ? devApiUrl : apiUrl;
        
        [Header("API Url. Must end with a slash.")]
        [SerializeField] private string apiUrl = "http://127.0.0.1/";
        [SerializeField] private string devApiUrl = "http://127.0.0.1/";
        
        public int requestTimeout = 2000;
    }
}
