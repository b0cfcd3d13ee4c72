using System;
using UnityEngine;

// Colours of each block (championship) of levels; blocks past the last configuration repeat.
[CreateAssetMenu]
public class LevelBlockConfig : ScriptableObject
{
    [Serializable]
    public class Config
    {
        public Color RoadColor = Color.white;
        public Color TileColor = Color.white;
        public Color BackgroundColor = Color.white;
    }

    public int LevelsPerRow = 4;
    public int RowsPerBlock = 3;
    public Config[] Configurations;

    public Config GetConfigForLevel(int levelIndex)
    {
        int block = levelIndex / (LevelsPerRow * RowsPerBlock);
        return Configurations[block % Configurations.Length];
    }
}
