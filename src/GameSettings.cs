/*
 * Keeps the game's settings in one shared static instance, CurrentState, which other code reads
 * and writes directly: the chosen scene, side mode and level numbers, plus per-level sizes that
 * SettingsEditor fills by deserializing the settings text asset.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public enum GameSceneSwitcherPositions {Scene1, Scene2, Scene3}

public enum GameTypeSwitcherPositions {SingleSide, DualSide}

public class GameSettings
{
	public static GameSettings CurrentState=new GameSettings();
	
	public GameSceneSwitcherPositions GameSceneSwitcher;
	public GameTypeSwitcherPositions GameTypeSwitcher;
	public int SelectedSingleLevelNumber;
	public int SelectedDualLevelNumber;
	public SettingsEditor editor;
	public LevelsSettings levels;
	
	public class SettingsEditor
	{
		/// <summary>
		/// Reads Resources/settings.xml into CurrentState.levels.
		/// </summary>
		public void LoadSettingsFromDisk()
		{
			XmlSerializer serializer=new XmlSerializer(typeof(LevelsSettings));
			// If the settings asset is absent, Load gives null and reading text throws.
			CurrentState.levels=(LevelsSettings)serializer.Deserialize(new StringReader(Resources.Load<TextAsset>("settings").text));
		}
	}
}

public class LevelsSettings
{
	public LevelSettings[] SingleLevels;
	public LevelSettings[] DualLevels;
}

public class LevelSettings
{
	public float size;
}
