/*
 * Drives the home screen: on the first frame it may show a boot cross-promotion interstitial and
 * then places at most one cross-promotion banner into the scene. Each time the screen is enabled
 * it asks for a special offer at the home location. Its button handlers play a sound and then move
 * to level select, push the customisation screen, or reveal the settings widget. The settings
 * widget starts hidden in Awake and only the settings button shows it again. The feature promotion
 * is checked first and, when used, replaces the title; the ambient one is tried only otherwise and
 * replaces the stadium.
 */
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using Kanga;
using Kanga.Market;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class HomeMenu : XPBarScreen
{
    [SerializeField] private GameObject m_settingsWidget;
    [SerializeField] private GameObject m_title;
    [SerializeField] private GameObject m_stadium;
    [SerializeField] private GameObject m_crossPromoAmbientContainer;
    [SerializeField] private GameObject m_crossPromoAmbientModel;
    [SerializeField] private GameObject m_crossPromoFeatureContainer;
    [SerializeField] private GameObject m_crossPromoFeatureModel;

    public const string CROSS_PROMOLOCATION = "home_screen";
    public const string CROSS_PROMOLOCATION_FEATURE = "home_screen_feature";

    protected override void Awake()
    {
        base.Awake();
        m_settingsWidget.SetActive(false);
    }

    protected override void Start()
    {
        CrossPromotionInterstitialPopup.TryShowBootPromotionInterstitial();
        GenerateCrossPromotion();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SpecialOfferManager.Instance.TryShowSpecialOfferAtLocation("location_home_screen");
    }

    public void OnStartPressed()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.SFX_PLAY, AudioFlags.SOUND_FX);
        // Uses ReplaceScreen, while customisation uses PushScreen; level select comes back here
        // with its own ReplaceScreen to HOME_SCREEN.
        SkidzScreenManager.ReplaceScreen(SkidzScreenManager.Screen.LEVEL_SELECT_SCREEN);
    }

    public void OnCustomizationPressed()
    {
        Dispatcher.SendEvent("cosmetics_pressed");
        AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE, AudioFlags.SOUND_FX);
        SkidzScreenManager.PushScreen(SkidzScreenManager.Screen.CUSTOMIZATION_SCREEN);
    }

    public void OnSettingsPressed()
    {
        Dispatcher.SendEvent("settings_pressed");
        AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE, AudioFlags.SOUND_FX);
        m_settingsWidget.SetActive(true);
    }

    private void GenerateCrossPromotion()
    {
        bool shouldShowCrossPromotionFeature = CrossPromotionManager.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.FEATURE);

        // Needs both a prefab set in the inspector and the manager's permission; if either is
        // missing, control falls through to the ambient check.
        if (m_crossPromoFeatureModel != null && shouldShowCrossPromotionFeature)
        {
            m_title.SetActive(false);

            GameObject CrossPromoInstance = Instantiate( m_crossPromoFeatureModel, m_crossPromoFeatureContainer.transform);
            CrossPromotionAmbient CrossPromoAmbientInstance = CrossPromoInstance.GetComponent<CrossPromotionAmbient>();
            // Both promotion prefabs must carry a CrossPromotionAmbient component for Init to be
            // reached.
            CrossPromoAmbientInstance.Init(CrossPromotionLocations.FEATURE, CROSS_PROMOLOCATION_FEATURE);
        }
        else
        {
            bool shouldShowCrossPromotionAmbient = CrossPromotionManager.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.AMBIENT);

            if (m_crossPromoAmbientModel != null && shouldShowCrossPromotionAmbient)
            {
                // Hiding the stadium frees its place for the ambient banner, just as the feature
                // branch hides the title.
                m_stadium.SetActive(false);

                GameObject CrossPromoInstance = Instantiate(m_crossPromoAmbientModel, m_crossPromoAmbientContainer.transform);
                CrossPromotionAmbient CrossPromoAmbientInstance = CrossPromoInstance.GetComponent<CrossPromotionAmbient>();
                CrossPromoAmbientInstance.Init(CrossPromotionLocations.AMBIENT, CROSS_PROMOLOCATION);
            }
        }

    }
}
