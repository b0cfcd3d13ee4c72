/*
 * Builds one level from the current level's list of track prefabs, spawning the player's equipped
 * car and swapping in a new track piece each time CreateTrack runs. The track index counts the
 * tracks already built, so after CreateTrack it points at the next one. The last-track flag turns
 * true when the index reaches the track count. Initialise resets the index, the flag and the road
 * colour before building the first track.
 */
using Core.Audio;
using Core.SaveStorage;
using Core.UI;
using Core.Utils;
using UnityEngine;


public class Level : MonoBehaviour
{
	[SerializeField]
	private GameObject m_prefabCar;
	[SerializeField]
	private Transform m_carCont;

	[SerializeField]
	private Transform m_trackCont;
	[SerializeField]
	private EndTrackTrigger m_endTrackTrigger = default;

	[SerializeField]
	private XPPickup m_xpPickup;

	private Color m_roadColor = Color.white;

	private int m_levelIndex = 0;

	private int m_trackIndex = 0;
	private Car m_car = null;
	private Track m_track = null;

	private bool m_isLastTrack = false;

    private const string CATEGORY_CAR = "car";

    public void Initialise(int levelIndex,Color color)
	{
		m_levelIndex = levelIndex;
		m_trackIndex = 0;
		m_isLastTrack = false;
		m_roadColor = color;
		CreateTrack();
	}

	public void ContinueFromCurrentTrack()
	{
		// Steps back one so CreateTrack rebuilds the track just played, not the next: an index of
		// 2 becomes 1, reloads tracks[1] and returns to 2.
		m_trackIndex--;
		SpawnCar();
		CreateTrack();
	}
	public int GetTrackIndex()
	{
		return m_trackIndex;
	}

	public bool IsOnLastTrack()
	{
		return m_isLastTrack;
	}

	public int GetLevelIndex()
	{
		return m_levelIndex;
	}

	public void SpawnCar()
	{
		if (m_car != null) 
		{
			Destroy(m_car.gameObject);
			m_car = null;
		}
        
        GameObject carToSpawn = GetCarPrefab();

        m_car = Instantiate(carToSpawn, m_carCont).GetComponent<Car>();

		PlayerCamera.Instance.SetCar(m_car);
	}
	public void StopCar()
	{
		m_car.StopCar();
	}

    private GameObject GetCarPrefab()
    {
        GameObject retVal;

        // Falls back to the serialized default car when nothing is equipped in the car category or
        // the equipped item is not a Skidz item.
        SkidzInventoryItemAccessor selectedItem = InventoryItemThemeManager.Instance.GetCurrentlyEquippeditemFromCatagory(CATEGORY_CAR) as SkidzInventoryItemAccessor;

        if (selectedItem != null)
        {
           retVal = selectedItem.themeItem;
        }
        else
        {
            retVal = m_prefabCar;
        }

        return retVal;
    }

	public EndTrackTrigger GetEndTrackTrigger()
	{
		return m_endTrackTrigger;
	}

	public void CreateTrack()
	{
		if (m_track != null) 
		{
			Destroy(m_track.gameObject);
		}

		string[] tracks = LevelManager.Instance.GetTracks();

        GameObject prefab = Resources.Load(tracks[m_trackIndex]) as GameObject;
        Track track = prefab.GetComponent<Track>();

        m_track = Instantiate(track);

		m_trackIndex++;

		m_isLastTrack = m_trackIndex == tracks.Length;
		
 		m_track.transform.SetParent(m_trackCont, true);

		m_track.SpawnXPPickup(m_xpPickup);

		m_track.GetComponent<SpriteRenderer>().color = m_roadColor;
	}
}
