/*
 * Configures the game's server connection. BootStrap picks the environment from PlayerPrefs and
 * defaults a fresh install to LIVE. It then sets the base address, restores saved auth or creates
 * new install auth, registers the server document types, starts the request queue and runs
 * OnApplicationLoad. A live redirect moves the client to UAT for this launch and later ones.
 */
using System;
using UnityEngine;
using Kanga;
using UI.Popups;
using Core.Utils;

public class SkidzServer : Server
{
  // Data
  public enum ServerEnviromentID
  {
    /// <summary>
    /// UNKNOWN is 0, the value PlayerPrefs.GetInt returns for a missing key, so an install with no
    /// saved choice reads as UNKNOWN.
    /// </summary>
    UNKNOWN, // NOTE required for kanga auth
    STAGING,
    UAT,
    LIVE,
    NUM
  }

  // Public fields
  public const string S3URL = "http://cdn.example/";
  
  // Private fields
  private ServerEnviromentID m_currentEnviroment;

  // Public methods
  public static new SkidzServer Instance
  {
    get { return Server.GetTypedInstance<SkidzServer>(); }
  }

  public void CancelRequestById(string request)
  {
    UnqueueRequest(request);
  }

  // Private methods 
  protected override void Init()
  {
  }

  /// <summary>
  /// Any environment other than LIVE, STAGING included, gets the UAT address.
  /// </summary>
  private void SetURLForEnviroment()
  {
    if (m_currentEnviroment == ServerEnviromentID.LIVE)
    {
      m_baseURI = "https://live-server.example:743/";
    }
    else if (m_currentEnviroment == ServerEnviromentID.UAT)
    {
      m_baseURI = "https://uat-server.example:743/";
    }
    else 
    {
      m_baseURI = "https://uat-server.example:743/";
    }
  }

  protected override void ProcessLiveRedirect()
  {
    base.ProcessLiveRedirect();
    // Saving UAT makes later BootStrap calls start there, and the queue is unpaused only after the
    // URL has changed.
    m_currentEnviroment = ServerEnviromentID.UAT;
    PlayerPrefs.SetInt("currentServerEnviroment", (int)m_currentEnviroment);
    SetURLForEnviroment();

    UnPauseQueue();
  }

  public void BootStrap()
  {
    m_currentEnviroment = (ServerEnviromentID)PlayerPrefs.GetInt("currentServerEnviroment");
    if (m_currentEnviroment == ServerEnviromentID.UNKNOWN)
    {
      m_currentEnviroment = ServerEnviromentID.LIVE;
      PlayerPrefs.SetInt("currentServerEnviroment", (int)m_currentEnviroment);
    }

    SetURLForEnviroment();

    if (LoadFromPlayerPreferences())
    {
    }
    else
    {
      // First install.
      NewAuthPlayer();
    }

    RegisterServerObjects();

	  StartQueue();

    OnApplicationLoad();
  }

  private void NewAuthPlayer()
  {    
    // Random.value lies in [0, 1], so the install ID falls between 0 and 100,000,000; 0.5 gives
    // 50,000,000.
    float random32BitValue = UnityEngine.Random.value * 100000000;

    AuthDetails.initAuthInstallId((int)random32BitValue);
    AuthDetails.authGameId = "toast";
    AuthDetails.authGameEditionId = "android";
  }

  public override void RegisterServerObjects()
  {
    base.RegisterServerObjects();

    ServerObjectFactory.RegisterType<SkidzServerObjects.SkidzGameSettings>("game");
    ServerObjectFactory.RegisterType<SkidzServerObjects.LevelSettings>("toast_level");
    ServerObjectFactory.RegisterType<SkidzServerObjects.LevelOrder>("level_order");
	}

  protected override void ProcessUpdateAvailable()
  {
    base.ProcessUpdateAvailable();

    PopupBase.ShowPopup<PopupForceUpgrade>("Prefabs/Popups/ForceUpgradePopup", null);
  }
}
