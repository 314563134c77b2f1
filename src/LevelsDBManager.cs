using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the level packs (Resources/LevelsDB/LevelPack_N, ten levels each) and the daily puzzles
/// (Resources/LevelsDB/DailyPuzzles, one level per day of the week), and gives MainGameManager the layout and the
/// difficulty of the level being played. Each level lists its floors from floor 0 up; a floor is its cells as x, y
/// pairs, and the floor's index is their z, as in DifficaltTemplates.tutorPosList.
/// </summary>
public class LevelsDBManager : MonoBehaviour
{
	const string kLevelPackPath = "LevelsDB/LevelPack_";
	const string kDailyPuzzlesPath = "LevelsDB/DailyPuzzles";

	/// <summary>
	/// One logo per level pack, by pack number.
	/// </summary>
	public Sprite[] levelPackLogos;

	[Serializable]
	public class FloorData
	{
		public int[] cells;
	}

	/// <summary>
	/// direction: 0 lays words in reading order, 1 in the order the cells come, any other value prefers diagonals.
	/// minLexx and maxLexx: the part of the word lists (in percent, easiest first) words are taken from.
	/// colorFactor (0.1 to 1) and colorPoints (one per floor): how often and how much tiles are coloured.
	/// iceFactor: the share of a floor's letters frozen. bombFactor: the chance of a tile being a bomb, and
	/// bombTime its seconds. maxWordLength: 3 to 7. multiBones: how many tiles may hold more than one letter.
	/// </summary>
	[Serializable]
	public class LevelData
	{
		public FloorData[] floors;
		public int[] colorPoints;
		public int direction;
		public int minLexx;
		public int maxLexx;
		public float colorFactor;
		public float iceFactor;
		public float bombFactor;
		public int bombTime;
		public int maxWordLength;
		public int multiBones;
	}

	[Serializable]
	public class LevelPackData
	{
		public LevelData[] levels;
	}

	LevelData _currentLevel;
	LevelData _currentDPLevel;

	public List<List<SerializableVector3>> CurrentLevelPosList { get; private set; }
	public int CurrentLevelDifficultDirection { get { return _currentLevel.direction; } }
	public int CurrentLevelMinLexx { get { return _currentLevel.minLexx; } }
	public int CurrentLevelMaxLexx { get { return _currentLevel.maxLexx; } }
	public float CurrentLevelColorDifficultFactor { get { return _currentLevel.colorFactor; } }
	public float CurrentLevelIceDifficultFactor { get { return _currentLevel.iceFactor; } }
	public float CurrentLevelBombDifficultFactor { get { return _currentLevel.bombFactor; } }
	public int CurrentLevelBombTime { get { return _currentLevel.bombTime; } }
	public int CurrentLevelMaxWordLength { get { return _currentLevel.maxWordLength; } }
	public int CurrentLevelMultiBonesPerLevel { get { return _currentLevel.multiBones; } }

	public List<List<SerializableVector3>> CurrentDPLevelPosList { get; private set; }
	public int CurrentDPLevelDifficultDirection { get { return _currentDPLevel.direction; } }
	public int CurrentDPLevelMinLexx { get { return _currentDPLevel.minLexx; } }
	public int CurrentDPLevelMaxLexx { get { return _currentDPLevel.maxLexx; } }
	public float CurrentDPLevelColorDifficultFactor { get { return _currentDPLevel.colorFactor; } }
	public float CurrentDPLevelIceDifficultFactor { get { return _currentDPLevel.iceFactor; } }
	public float CurrentDPLevelBombDifficultFactor { get { return _currentDPLevel.bombFactor; } }
	public int CurrentDPLevelBombTime { get { return _currentDPLevel.bombTime; } }
	public int CurrentDPLevelMaxWordLength { get { return _currentDPLevel.maxWordLength; } }
	public int CurrentDPLevelMultiBonesPerLevel { get { return _currentDPLevel.multiBones; } }

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		Toolbox.Instance.levelsDBManager = this;
	}

	/// <summary>
	/// Loads the pack and level that StatePersister holds as current.
	/// </summary>
	public void LoadCurrentPack()
	{
		StatePersister sp = Toolbox.Instance.statePersister;
		_currentLevel = LoadPack(kLevelPackPath + sp.CurrentLevelPack).levels[sp.CurrentLevel];
		CurrentLevelPosList = MakePosList(_currentLevel);
	}

	/// <summary>
	/// Loads the puzzle of a day of the week, 0 to 6.
	/// </summary>
	public void LoadNewDaylyPuzzlePack(int day)
	{
		_currentDPLevel = LoadPack(kDailyPuzzlesPath).levels[day];
		CurrentDPLevelPosList = MakePosList(_currentDPLevel);
	}

	/// <summary>
	/// The colour points a floor of the loaded level (or daily puzzle) has to spend on its words.
	/// </summary>
	public int GetColorPointsForFloor(int floor, bool dailyPuzzle)
	{
		LevelData level = dailyPuzzle ? _currentDPLevel : _currentLevel;
		return level.colorPoints[floor];
	}

	public Sprite GetLogoForLevelPack(int levelPack)
	{
		return levelPackLogos[levelPack];
	}

	LevelPackData LoadPack(string path)
	{
		TextAsset packFile = Resources.Load(path) as TextAsset;
		return JsonUtility.FromJson<LevelPackData>(packFile.text);
	}

	List<List<SerializableVector3>> MakePosList(LevelData level)
	{
		List<List<SerializableVector3>> posList = new List<List<SerializableVector3>>();
		for (int floor = 0; floor < level.floors.Length; floor++)
		{
			int[] cells = level.floors[floor].cells;
			List<SerializableVector3> floorPositions = new List<SerializableVector3>();
			for (int i = 0; i < cells.Length; i += 2)
			{
				floorPositions.Add(new SerializableVector3(cells[i], cells[i + 1], floor));
			}
			posList.Add(floorPositions);
		}
		return posList;
	}
}
