// Where the scenes find the game's data assets (src/_Project/Resources, copied beside the program).
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.ScriptableObjects.Vacuums;
using _Project.Scripts.Shops.Manager.IGP;
using UnityEngine;

namespace IdleGame.Example
{
    internal static class Data
    {
        public const string WorldDimension = "Map/WorldDimension";
        public const string DustLumpStack = "SpriteStacks/DustLump";

        /// <summary>
        /// Every dust type in DustManager's order (CommonDust first): the eight in the game, then the ones
        /// after Rocket Dust that the code already names (hotkeys, vacuum requirements).
        /// </summary>
        public static IEnumerable<DustSO> Dusts() =>
            DustManager.AllDustTypesOrdered.Select(id => Kit.Load<DustSO>("Dust/" + id));

        public static IEnumerable<DustSO> DustsInGame() =>
            DustManager.AllDustTypesOrderedInGame.Select(id => Kit.Load<DustSO>("Dust/" + id));

        public static IEnumerable<VacuumSO> Vacuums() =>
            Enum.GetValues(typeof(VacuumId)).Cast<VacuumId>()
                .Select(id => Resources.Load<VacuumSO>("Vacuums/" + id)).Where(so => so != null);

        public static List<ManagerSO> Managers() => Resources.LoadAll<ManagerSO>("Managers").ToList();

        public static MenuSO Menu(string id) => Kit.Load<MenuSO>("Menus/" + id);

        public static string MenuPrefabPath(string id) => "Menus/Prefabs/" + id;

        /// <summary>
        /// An HTTP settings asset, its URLs pointed at this machine: $IDLE_API_URL when set (a trailing slash is
        /// added if missing), else the address the asset names (http://localhost:8080/).
        /// </summary>
        public static HttpSettingsEditor Http(string name)
        {
            var settings = Kit.Load<HttpSettingsEditor>("Http/" + name);
            var url = Environment.GetEnvironmentVariable("IDLE_API_URL");
            if (!string.IsNullOrEmpty(url))
            {
                if (!url.EndsWith("/")) url += "/";
                settings.Set("apiUrl", url).Set("devApiUrl", url);
            }
            return settings;
        }
    }
}
