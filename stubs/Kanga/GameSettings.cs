// Stand-in for the maker's backend SDK: game settings, inventory items and its save layer.
using System.Text.Json;
using Core.Utils;
using Kanga;
using KangaObjects;
using UnityEngine;

namespace KangaObjects
{
    public class GameSettings : ServerObjectDocument
    {
        public PushNotificationInfo[] pushNotificationInfos;
        public string[] crossPromotionLocations;
        public string[] specialOfferLocations;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("pushNotificationInfos", () => pushNotificationInfos, false);
            AddMapping("crossPromotionLocations", () => crossPromotionLocations, false);
            AddMapping("specialOfferLocations", () => specialOfferLocations, false);
        }

        public class PushNotificationInfo : ServerObjectBase
        {
            public long timeInMilliSeconds;
            public string title;
            public string message;

            protected override void AddMappings()
            {
                AddMapping("timeInMilliSeconds", () => timeInMilliSeconds, false);
                AddMapping("title", () => title, false);
                AddMapping("message", () => message, false);
            }
        }
    }

    public class InventoryItem : ServerObjectDocument
    {
        public string clientID;
        public string category;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("clientID", () => clientID, false);
            AddMapping("category", () => category, false);
        }
    }
}

namespace Kanga
{
    /// <summary>Holds the game settings document (type "game"): the cached copy first, then the served one.</summary>
    public class GameSettingsManager : MonoSingleton<GameSettingsManager>
    {
        protected GameSettings m_gameSettings;

        protected override void Init()
        {
            Initialize();
            Server server = FindObjectOfType<Server>();
            if (server != null && server.m_gameSettingsJson.HasValue) Apply(server.m_gameSettingsJson.Value);
        }

        protected virtual void Initialize()
        {
            m_gameSettings = new GameSettings();
        }

        public GameSettings GetGameSettings() => m_gameSettings;

        internal void Apply(JsonElement json) => m_gameSettings.Fill(json);

        internal static GameSettings Current()
        {
            GameSettingsManager manager = FindObjectOfType<GameSettingsManager>();
            return manager != null ? manager.m_gameSettings : null;
        }
    }
}

namespace Kanga.Utils
{
    public class KangaSaveDataManager : SaveDataManager
    {
    }
}

namespace Kanga.Rewards
{
}
