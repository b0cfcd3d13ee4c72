/*
 * Singleton that fills an ordered list of level settings from server or cache responses, tracks
 * the current level index, and builds Level objects from a prefab. Track, count and ID queries all
 * read that list at the current index, so the list must be filled before a level is generated.
 * WinTrack then moves the built level through its tracks until the race is won.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Utils;
using Kanga;
using Kanga.Utils;
using KangaObjects;
using SkidzServerObjects;
using SkidzRequests;

public class LevelManager : MonoSingleton<LevelManager>
{
	private const string LEVEL_PATH = "Prefabs/Tracks/Level";
	
	private const string LEVEL_ROOT_NAME = "LevelRoot";

	private Level m_level;

	private int m_currentLevelIndex = 0;

	private Transform m_levelRoot;

	[SerializeField]
	private LevelBlockConfig m_blockInfo;

    [SerializeField]
    private MeshRenderer m_backgroundRenderer = default;
    [SerializeField]
    private Material m_tutorialBackground = default;
    [SerializeField]
    private Material m_gameBackground = default;

    [SerializeField]
    private Material m_alternateRacingLineMaterial = default;

    
    public List<LevelSettings> m_levels = new List<LevelSettings>();
    
	/// <summary>
	/// Keyed by level index: IsVideoForHelperWatched reports whether a key is present, and the
	/// value says whether the helper is currently on.
	/// </summary>
	private Dictionary<int, bool> m_showHelper = new Dictionary<int, bool>();

    protected override void Init()
    {
    }

    protected override void Awake()
    {
        // Asks for levels now, and asks again on every new player event.
        RequestLevels();
        KangaEvents.NewPlayer += HandleNewPlayer;
		
	}

    private void HandleNewPlayer(Player player)
    {
        RequestLevels();
    }

	public Material GetAlternateRacingLineMaterial()
	{
		return m_alternateRacingLineMaterial;
	}

    public void RequestLevels()
    {
        // Level settings come back as hits and the order comes back as a helper object; both
        // success paths share one handler.
        SkidzRequests.Level.RequestLevels(new KangaRequests.BaseOptions()
            , new CacheSearchCriteria() { type = typeof(LevelSettings), includeInServerResponse = false }
            , new CacheSearchCriteria[1] { new CacheSearchCriteria() { type = typeof(LevelOrder) } }
            , HandleRequestFail, HandleLevelsRequestSuccess, HandleLevelsCacheSuccess);
    }

    private void HandleRequestFail(System.Collections.Hashtable errorTable)
    {
    }
    private void HandleLevelsCacheSuccess(ResponseObjectHandler objHandler)
    {
        HandleLevelsSuccess(objHandler);
    }

    private void HandleLevelsRequestSuccess(ResponseObjectHandler objHandler)
    {
        HandleLevelsSuccess(objHandler);
		// Only a fresh server response is written back to the cache.
		SkidzServer.Instance.WriteOutCache();
    }

    public void HandleLevelsSuccess(ResponseObjectHandler objHandler)
    {
        // The hit count bounds the loop, so the order object must list at least that many IDs;
        // each ID fetches its settings.
        int numOfLevels = objHandler.GetNumHits();
        LevelOrder levelOrder = objHandler.GetHelperObject<LevelOrder>();

		Core.Debugging.Debugger.Assert(levelOrder != null, "HandleLevelsSuccess() - no level order object");

		m_levels.Clear();

        for (int i = 0; i < numOfLevels; ++i)
        {
            string id = levelOrder.orderedLevelIDs[i];

            m_levels.Add(objHandler.GetHit<LevelSettings>(id));
        }
        
        m_levels.Sort();
    }

    public List<LevelSettings> GetLevelSettings()
    {
        return m_levels;
    }

    public string[] GetTracks()
    {        
        return m_levels[m_currentLevelIndex].prefabIDs;
    }

    public int GetTrackCount()
    {
        return m_levels[m_currentLevelIndex].prefabIDs.Length;
    }

    public int GetLevelCount()
    {
        return m_levels.Count;
    }

    public Level GetLevel()
    {
        return m_level;
    }

    public int GetCurrentLevelIndex()
    {
        return m_currentLevelIndex;
    }

    public string GetCurrentLevelID()
    {
        return m_levels[m_currentLevelIndex].objectID;
    }

    public int GetCurrentLap()
    {
        return m_level.GetTrackIndex();
    }
    public void WinTrack()
    {
        GameEvents.SendLapDoneEvent(m_level.IsOnLastTrack());

        // The last-track flag is set when the final track is built, so crossing its end stops the
        // car and wins the race instead of building another track.
        if (!m_level.IsOnLastTrack()) 
		{
			m_level.CreateTrack();
		}
		else
		{
			m_level.StopCar();
			WinRace();
		}		
    }

	public bool HasCompletedLevelPreviously()
	{
		int level = SkidzSaveManager.GetMaxLevelUnlocked();

		// A level counts as completed when the current index is below the highest unlocked level;
		// with 3 unlocked, levels 0 to 2 qualify.
		if( LevelManager.Instance.GetCurrentLevelIndex() >= level )
		{
			return false;
		}

		return true;
	}
	public void SetCompletedLevelPreviously()
	{
		int level = SkidzSaveManager.GetMaxLevelUnlocked();
		// Records completion only when the current level is at or beyond the highest unlocked
		// level.
		if( LevelManager.Instance.GetCurrentLevelIndex() >= level )
		{
			SkidzSaveManager.SetLevelCompleted(m_currentLevelIndex);
		}
	}
    public void WinRace()
	{
        GameEvents.SendLevelWonEvent();        
	}  
 
    public int GetCurrentLevelXPEarned()
    {
        return m_levels[m_currentLevelIndex].xpEarned;
    }


    public void SetCurrentLevel(int level)
	{
		m_currentLevelIndex = level;
	}


    public bool HasCompleteAllLevels()
	{
		int level = SkidzSaveManager.GetMaxLevelUnlocked();
		if (level >= m_levels.Count)
		{
			return true;
		}

		return false;
	}
	
	public bool IsLevelEndOfChampionShip(int level)
	{
		int levelsPerChampionship = m_blockInfo.LevelsPerRow * m_blockInfo.RowsPerBlock;

		// A championship spans LevelsPerRow times RowsPerBlock levels and ends at its last
		// zero-based index. With 4 per row and 2 rows that gives 8, so levels 7, 15 and 23
		// qualify. The level > 0 check stops index 0 from counting when the size is 1.
		if (level > 0 && (level + 1) % levelsPerChampionship == 0)
		{
			return true;
		}

		return false;
	}

	public bool IsLevelEndOfChampionShip()
	{
		return IsLevelEndOfChampionShip(m_currentLevelIndex);
	}

	public bool IsNextLevelTheLast()
	{
		if (m_currentLevelIndex + 1 >= m_levels.Count)
		{
			return true;
		}
		return false;
	}

	private void Clear()
	{
		if (m_level != null)
		{
			Destroy(m_level.gameObject);
		}
	}

	public void ContinueFromCurrentTrack()
	{
		m_level.ContinueFromCurrentTrack();
	}

	public Level GenerateFtueLevel()
	{
		return CreateLevel(Color.white);
	}
	public Level GenerateCurrentLevel()
	{
        // Only this path destroys the previous level first; the tutorial path does not.
        Clear();

		Color roadColor = m_blockInfo.GetConfigForLevel(m_currentLevelIndex).RoadColor;
		return CreateLevel(roadColor, m_currentLevelIndex);
	}
	private Level CreateLevel(Color roadColor,int index = -1)
	{
		if (m_levelRoot == null)
		{
			m_levelRoot = new GameObject(LEVEL_ROOT_NAME).transform;
		}

		GameObject obj = Instantiate(Resources.Load(LEVEL_PATH)) as GameObject;
		obj.transform.SetParent(m_levelRoot);
		m_level = obj.GetComponent<Level>();
		// Index -1 marks the tutorial: the level is left uninitialised, so no track is built here,
		// and the tutorial background replaces the tile-coloured game one.
		if( index != -1 ) 
		{
			m_level.Initialise(index, roadColor);
		}


        if (index == -1)
        {
            m_backgroundRenderer.material = m_tutorialBackground;
        }
        else
        {
            m_backgroundRenderer.material = m_gameBackground;
            
            m_backgroundRenderer.material.color = m_blockInfo.GetConfigForLevel(index).TileColor;
        }

        return m_level;
	}

   
    


    public bool IsHelperActive()
	{
		// A level whose helper was never toggled reports it as off.
		if (m_showHelper.ContainsKey(m_currentLevelIndex))
		{
			return m_showHelper[m_currentLevelIndex];
		}
		else
		{
			return false;
		}
	}

	public bool IsVideoForHelperWatched()
	{
		return m_showHelper.ContainsKey(m_currentLevelIndex);
	}
	public void ActivateHelper(bool active)
	{
		if( m_showHelper.ContainsKey(m_currentLevelIndex) == true )
		{
			m_showHelper[m_currentLevelIndex] = active;
		}
		else
		{
			m_showHelper.Add(m_currentLevelIndex,active);
		}

		GameEvents.SendRacingLineActiveStatusChangedEvent();
	}
}
