using UnityEngine;

/// <summary>
/// Current player settings. Loader fills them on start (defaults or config.xml), the options
/// menus change them and DataManager saves them. Fields, not properties, as they are passed as out.
/// </summary>
public static class Config
{
    public static int resolutionWidth;
    public static int resolutionHeight;
    public static int qualityLevel;
    public static bool fullscreenMode;
    public static int verticalSync;
    public static float volumeMaster;
    public static float volumeSound;
    public static float volumeMusic;
    public static int sleepMode;
    public static bool fpsCounter;
    public static KeyCode buttonShoot;
    public static KeyCode buttonJump;
    public static KeyCode buttonPick;
}
