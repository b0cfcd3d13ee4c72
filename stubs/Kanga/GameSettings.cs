// Stand-in for the maker's backend SDK: game settings, inventory items and its save layer.
using System.Text.Json;
using Core.Utils;
using Kanga;
using KangaObjects;

namespace KangaObjects
{
    public class GameSettings : ServerObjectDocument
    {
        public PushNotificationInfo[] pushNotificationInfos;
        public string[] crossPromotionLocations, specialOfferLocations;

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
            public string title, message;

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
        public string clientID, category;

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
    // Holds the game settings document (type "game"): the cached copy first, then the served one.
    public class GameSettingsManager : MonoSingleton<GameSettingsManager>
    {
        protected GameSettings m_gameSettings;

        protected override void Init()
        {
            Initialize();
            JsonElement? json = FindObjectOfType<Server>()?.m_gameSettingsJson;
            if (json.HasValue) Apply(json.Value);
        }

        protected virtual void Initialize() => m_gameSettings = new GameSettings();
        public GameSettings GetGameSettings() => m_gameSettings;
        internal void Apply(JsonElement json) => m_gameSettings.Fill(json);
        internal static GameSettings Current() => FindObjectOfType<GameSettingsManager>()?.m_gameSettings;
    }
}

namespace Kanga.Utils { public class KangaSaveDataManager : SaveDataManager { } }

namespace Kanga.Rewards { }
