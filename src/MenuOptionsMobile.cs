using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Every setter below writes to Config at once and turns Apply on. Only SaveOptions persists Config
/// through DataManager and turns Apply off again.
/// </summary>
public class MenuOptionsMobile : MonoBehaviour
{
    public EventSystem eventSystem;
    public GameObject firstSelectedObject;

    // Options.
    public Dropdown dropdownQuality;
    public Toggle toggleVSync;
    public Slider sliderMaster;
    public Slider sliderSFX;
    public Slider sliderMusic;
    public Toggle toggleNeverSleepMode;
    public Toggle toggleFpsCounter;

    // Apply button.
    public Button buttonApply;

    // Data manager object of the data manager class.
    private DataManager dataManager = new DataManager();

    private string[] qualityNames;

    void OnEnable() {
        // Set only on platforms other than desktop.
        // Desktop will have its own menu.
        if(!Application.isMobilePlatform) {
            // Deactivating here skips the rest of the setup, so on desktop the controls are never
            // filled.
            gameObject.SetActive(false);
            return;
        }

        // Set the focus to the first option.
        eventSystem.SetSelectedGameObject(firstSelectedObject);

        // Fill the Quality part of the menu.
        qualityNames = QualitySettings.names;

        // Clearing first keeps names from being appended again each time the menu is re-enabled.
        dropdownQuality.ClearOptions();

        List<string> names = new List<string>();

        // Load the Quality Settings names.
        for(int i = 0; i < qualityNames.Length; i++) {
            string qualityName = qualityNames[i];
            names.Add(qualityName);
        }

        dropdownQuality.AddOptions(names);
        // Config.qualityLevel is an index into QualitySettings.names, so it must stay between 0
        // and names.Length - 1.
        dropdownQuality.value = Config.qualityLevel; // Display only the quality name of the current quality index
        dropdownQuality.RefreshShownValue();

        // Update Toggles.
        if(Config.verticalSync == 1)
            toggleVSync.isOn = true;
        else
            toggleVSync.isOn = false;

        // Fill the Audio part of the menu.
        sliderMaster.value = Config.volumeMaster;
        sliderSFX.value = Config.volumeSound;
        sliderMusic.value = Config.volumeMusic;

        // Fill the Advanced part of the menu.
        if(Config.sleepMode == -1)
            toggleNeverSleepMode.isOn = true; // Screen never sleeps.
        else
            toggleNeverSleepMode.isOn = false; // Screen is set to sleep after default time.

        if(Config.fpsCounter) 
            toggleFpsCounter.isOn = true; // FPS counter is displayed.
        else
            toggleFpsCounter.isOn = false; // FPS counter is not displayed.

        // Setting dropdown, toggle and slider values fires their change events. If those events
        // call the setters below, filling the controls turns Apply on. Resetting it last keeps it
        // off until the user changes something.
        buttonApply.interactable = false;
    }

    // Unused: side necessity as they overlay option scene.
    void Update() { }

    // Main functions.
    // Set / Save options.
    public void SetQuality(int qualityIndex) {
        QualitySettings.SetQualityLevel(qualityIndex); // Sets quality level chosen from the dropdown list.
        // Changing the quality level can apply that level's own vSync count, so the stored choice
        // is applied again.
        QualitySettings.vSyncCount = Config.verticalSync; // Maintain vSync selection over new quality level.

        // The level is read back from QualitySettings rather than taken from the argument.
        Config.qualityLevel = QualitySettings.GetQualityLevel(); // Update current quality level config.

        buttonApply.interactable = true;
    }

    public void SetVerticalSync(bool isVerticalSync) {
        if(isVerticalSync)
            QualitySettings.vSyncCount = 1;
        else
            QualitySettings.vSyncCount = 0;

        // Config ends up as 1 or 0, matching the == 1 check in OnEnable.
        Config.verticalSync = QualitySettings.vSyncCount; // Get current verticalSync value.

        buttonApply.interactable = true;
    }

    public void setVolumeMaster(float volumeMaster) {
        AudioManager.instance.audioMixer.SetFloat("volumeMaster", volumeMaster); // Set master volume.
        // The slider value goes to the mixer unchanged. "volumeMaster" must be an exposed
        // parameter on the mixer.
        AudioManager.instance.audioMixer.GetFloat("volumeMaster", out Config.volumeMaster); // Get current master volume.

        buttonApply.interactable = true;
    }

    public void setVolumeSound(float volumeSound) {
        AudioManager.instance.audioMixer.SetFloat("volumeSound", volumeSound); // Set sound.
        AudioManager.instance.audioMixer.GetFloat("volumeSound", out Config.volumeSound); // Get current sound.

        buttonApply.interactable = true;
    }

    public void setVolumeMusic(float volumeMusic) {
        AudioManager.instance.audioMixer.SetFloat("volumeMusic", volumeMusic); // Set music.
        AudioManager.instance.audioMixer.GetFloat("volumeMusic", out Config.volumeMusic); // Get current music.

        buttonApply.interactable = true;
    }

    public void SetSleepMode(bool noSleep) {
        // Sleep timeout can be positive (specifies rules for automatic screen dimming), -1 (never dim the screen), or -2 (use the system default). 
        if(noSleep)
            Screen.sleepTimeout = -1;
        else
            Screen.sleepTimeout = -2;

        // Config.sleepMode is left at -1 or -2. OnEnable treats only -1 as never sleeping.
        Config.sleepMode = Screen.sleepTimeout;

        buttonApply.interactable = true;
    }

    public void SetFpsCounter(bool isFpsCounter) {
        // This only stores the flag. Nothing here shows or hides the counter.
        Config.fpsCounter = isFpsCounter;

        buttonApply.interactable = true;
    }

    public void SaveOptions() {
        // Using the DataManager to save changed configs.
        dataManager.SaveConfig();
        
        buttonApply.interactable = false;

        // Set the focus to the first option.
        eventSystem.SetSelectedGameObject(firstSelectedObject);
    }

    /// <summary>
    /// This loads Config only. The controls refresh on the next OnEnable.
    /// </summary>
    public void LoadOptions() {
        // Using the DataManager to load configs.
        dataManager.LoadConfig();
    }
}
