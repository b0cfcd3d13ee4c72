using UnityEngine;
using Core.Utils;
namespace Core.XP
{
    /// <summary>
    /// Player XP, kept in PlayerPrefs: XP_PER_LEVEL a level, from level 1 up to LEVEL_CAP. Session XP
    /// is counted apart until GiveXP banks it.
    /// </summary>
    public class XPManager : MonoSingleton<XPManager>
    {
        public const int XP_PER_LEVEL = 100;
        public const int LEVEL_CAP = 20;
        private const int MAX_XP = (LEVEL_CAP - 1) * XP_PER_LEVEL;
        private const string XP_KEY = "xp_total";

        private int m_xpThisSession;

        protected override void Init()
        {
        }

        public int GetXP() => PlayerPrefs.GetInt(XP_KEY, 0);
        public int GetLevel() => GetXP() / XP_PER_LEVEL + 1;
        public float GetLevelProgress() => HasUserHitLevelCap() ? 1f : GetXP() % XP_PER_LEVEL / (float)XP_PER_LEVEL;
        public bool HasUserHitLevelCap() => GetXP() >= MAX_XP;
        public void GiveXPThisSession(int xp) => m_xpThisSession += xp;
        public int GetXPAwardedThisSession() => m_xpThisSession;
        public void ClearXPThisSession() => m_xpThisSession = 0;

        public void GiveXP(int xp)
        {
            PlayerPrefs.SetInt(XP_KEY, Mathf.Min(GetXP() + xp, MAX_XP));
            Debug.Log("[XP] +" + xp + " total=" + GetXP() + " level=" + GetLevel());
        }
    }
}
