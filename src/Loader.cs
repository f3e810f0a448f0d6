/*
 * Bootstraps the game when its scene loads. It caps the frame rate, hides the cursor and makes
 * sure an AudioManager and a GameManager exist. It then loads the saved config, or builds one from
 * the current screen, quality and sleep settings, applies it to the engine and the audio mixer,
 * and saves it.
 */
using UnityEngine;
using System.IO;

public class Loader : MonoBehaviour
{
    public GameObject audioManager;
    public GameObject gameManager;

    private DataManager dataManager = new DataManager();

    /*************************************************************************/

    void Awake ()
    {
        /* Framerate Settings */

        if (Application.isMobilePlatform)
        {
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 200;
        }

        /* Cursor */
        
        Cursor.visible = false;

        /* Prefabs */

        if (AudioManager.instance == null)
        {
            // The managers are spawned only when no instance exists, so another Loader does not
            // duplicate them. This step must come before the config step, whose default branch
            // reads AudioManager.instance.
            Instantiate(audioManager);
        }

        if (GameManager.instance == null)
        {
            Instantiate (gameManager);
        }

        /* Load or Create Game Config */

        if (File.Exists(Application.persistentDataPath + dataManager.configName))
        {
            dataManager.LoadConfig ();
        }
        else
        {
            // First-run defaults copy the current resolution, quality level, fullscreen, vSync and
            // sleep timeout. The three volumes start at 0, and shoot, jump and pick map to the
            // left, right and middle mouse buttons.
            Config.resolutionWidth = Screen.currentResolution.width;
            Config.resolutionHeight = Screen.currentResolution.height;
            Config.qualityLevel = QualitySettings.GetQualityLevel();
            Config.fullscreenMode = Screen.fullScreen;
            Config.verticalSync = QualitySettings.vSyncCount;
            Config.volumeMaster = 0;
            Config.volumeSound = 0;
            Config.volumeMusic = 0;
            Config.sleepMode = Screen.sleepTimeout;
            Config.fpsCounter = false;
            Config.buttonShoot = KeyCode.Mouse0;
            Config.buttonJump = KeyCode.Mouse1;
            Config.buttonPick = KeyCode.Mouse2;

            Screen.SetResolution (Config.resolutionWidth, Config.resolutionHeight, Config.fullscreenMode);
            QualitySettings.SetQualityLevel (Config.qualityLevel, true);
            QualitySettings.vSyncCount = Config.verticalSync;
            Screen.sleepTimeout = Config.sleepMode;

            AudioManager.instance.audioMixer.SetFloat ("volumeMaster", Config.volumeMaster);
            AudioManager.instance.audioMixer.SetFloat ("volumeSound", Config.volumeSound);
            AudioManager.instance.audioMixer.SetFloat ("volumeMusic", Config.volumeMusic);

            // Saving at once means later launches take the LoadConfig branch.
            dataManager.SaveConfig ();
        }
    }
}
