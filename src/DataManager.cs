using System;
using System.Xml;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

/// <summary>
/// Saves game progress as JSON and player settings as XML in persistentDataPath.
/// </summary>
public class DataManager
{
    /// <summary>
    /// Starts with a slash because it is joined straight onto persistentDataPath.
    /// </summary>
    public string configName = "/config.xml"; //name of file to store config data

    public void SaveGame(string saveFile) //write game
    {
        // Create truncates any old save, so a failed write can leave the file empty.
        FileStream fileStream = File.Open(Application.persistentDataPath + "/" + saveFile + ".sav", FileMode.Create); //read game file
        // Only finished state and high score are saved; both come from the GameManager singleton.
        GameData gameData = new GameData(GameManager.instance.gameFinished, GameManager.instance.tacticalPointsHiScoreGame); //fill game variables
        StreamWriter writer = new StreamWriter(fileStream); //serialize to JSON format
        writer.Write(JsonUtility.ToJson(gameData)); //formate game data as JSON string
        writer.Close(); //close file
    }

    public void LoadGame(string saveFile) //read game
    {
        string filePath = Application.persistentDataPath + "/" + saveFile + ".sav"; //find game file
        FileStream fileStream;
        if (File.Exists(filePath)) //if file game exist ...
        {
            fileStream = File.Open(filePath, FileMode.Open); //... read game file
        }
        else //if file game not found ...
        {
            Debug.LogError("Game file not found"); //... error on log
            return;
        }
        using StreamReader reader = new StreamReader(fileStream); //closes the file also when parsing throws
        // JsonUtility fills public fields by name; fields absent from the file keep their default
        // values.
        GameData gameData = JsonUtility.FromJson<GameData>(reader.ReadToEnd()); //reverse game file
        reader.Close(); //close file
        if (gameData == null) //an empty game file keeps the current values
        {
            return;
        }
        //get game information
        GameManager.instance.gameFinished = gameData.gameFinished;
        GameManager.instance.tacticalPointsHiScoreGame = gameData.hiScoreGame;
    }

    public void SaveConfig() //write config
    {
        using FileStream fileStream = File.Open(Application.persistentDataPath + configName, FileMode.Create); //read config file, closed also when writing throws
        ConfigData configData = new ConfigData(Config.resolutionWidth, Config.resolutionHeight, Config.qualityLevel, Config.fullscreenMode, Config.verticalSync, Config.volumeMaster, Config.volumeSound, Config.volumeMusic, Config.sleepMode,
            Config.fpsCounter, Config.buttonShoot, Config.buttonJump, Config.buttonPick); //fill config variables
        // XmlSerializer needs the public parameterless ConfigData constructor.
        XmlSerializer formatter = new XmlSerializer(typeof(ConfigData)); //serialize to XML format
        formatter.Serialize(fileStream, configData); //formate XML string as XML data
        fileStream.Close(); //close file
    }

    public void LoadConfig() //read config
    {
        string filePath = Application.persistentDataPath + configName; //find config file
        FileStream fileStream;
        if (File.Exists(filePath)) //if file config exist ...
        {
            fileStream = File.Open(filePath, FileMode.Open); //... read config file
        }
        else //if file config not found ...
        {
            Debug.LogError("Config file not found"); //... error on log
            return;
        }
        XmlReaderSettings readerSettings = new XmlReaderSettings();
        // DTDs are ignored and there is no external resolver, so the config file cannot pull in
        // external entities.
        readerSettings.DtdProcessing = DtdProcessing.Ignore;
        readerSettings.XmlResolver = null;
        readerSettings.CloseInput = true; //closing the reader closes the file
        using XmlReader xmlReader = XmlReader.Create(fileStream, readerSettings);
        // A file that is not valid XML makes Deserialize throw, so nothing after this point runs
        // but the closing of the reader and the file.
        ConfigData configData = (ConfigData)new XmlSerializer(typeof(ConfigData)).Deserialize(xmlReader); //reverse config file
        xmlReader.Close();
        fileStream.Close(); //close file
        //get config information
        Config.resolutionWidth = configData.resolutionWidth;
        Config.resolutionHeight = configData.resolutionHeight;
        Config.qualityLevel = configData.qualityLevel;
        Config.fullscreenMode = configData.fullscreenMode;
        Config.verticalSync = configData.verticalSync;
        Config.volumeMaster = configData.volumeMaster;
        Config.volumeSound = configData.volumeSound;
        Config.volumeMusic = configData.volumeMusic;
        Config.sleepMode = configData.sleepMode;
        Config.fpsCounter = configData.fpsCounter;
        Config.buttonShoot = configData.buttonShoot;
        Config.buttonJump = configData.buttonJump;
        Config.buttonPick = configData.buttonPick;
        //apply config information
        Screen.SetResolution(Config.resolutionWidth, Config.resolutionHeight, Config.fullscreenMode);
        QualitySettings.SetQualityLevel(Config.qualityLevel, true);
        QualitySettings.vSyncCount = Config.verticalSync;
        Screen.sleepTimeout = Config.sleepMode;
        // These names must match parameters exposed on the audio mixer; the values are passed as
        // they were stored.
        AudioManager.instance.audioMixer.SetFloat("volumeMaster", Config.volumeMaster);
        AudioManager.instance.audioMixer.SetFloat("volumeSound", Config.volumeSound);
        AudioManager.instance.audioMixer.SetFloat("volumeMusic", Config.volumeMusic);
    }
}

/// <summary>
/// Field names are the JSON keys; renaming them breaks old saves.
/// </summary>
[Serializable] //serializable game data
public class GameData
{
    public int gameFinished;
    public int hiScoreGame;

    public GameData(int gameFinishedInt, int hiScoreGameInt)
    {
        gameFinished = gameFinishedInt;
        hiScoreGame = hiScoreGameInt;
    }
}

/// <summary>
/// XML element names follow these fields; renaming them stops older config files from loading into
/// those fields.
/// </summary>
[Serializable] //serializable config data
public class ConfigData
{
    public int resolutionWidth;
    public int resolutionHeight;
    public int qualityLevel;
    public bool fullscreenMode;
    public int verticalSync;
    public float volumeMaster;
    public float volumeSound;
    public float volumeMusic;
    public int sleepMode;
    public bool fpsCounter;
    public KeyCode buttonShoot;
    public KeyCode buttonJump;
    public KeyCode buttonPick;

    /// <summary>
    /// Required by XmlSerializer to build the object while deserializing.
    /// </summary>
    public ConfigData() //void constructor (do not remove !)
    {

    }

    public ConfigData(int resWidthInt, int resHeightInt, int qualityInt, bool fullscreenBo, int vSyncInt, float volMasterFl, float volSoundFl, float volMusicFl, int sleepModeInt, bool fpsCounterBo, KeyCode buttonShootKc, KeyCode buttonJumpKc, KeyCode buttonPickKc) //constructor
    {
        resolutionWidth = resWidthInt;
        resolutionHeight = resHeightInt;
        qualityLevel = qualityInt;
        fullscreenMode = fullscreenBo;
        verticalSync = vSyncInt;
        volumeMaster = volMasterFl;
        volumeSound = volSoundFl;
        volumeMusic = volMusicFl;
        sleepMode = sleepModeInt;
        fpsCounter = fpsCounterBo;
        buttonShoot = buttonShootKc;
        buttonJump = buttonJumpKc;
        buttonPick = buttonPickKc;
    }
}
