/*
 * Options panel. On enable it copies the stored Config values into its dropdowns, toggles, sliders
 * and key labels. Each UI callback applies its change to the engine, records it in Config and
 * enables the Apply button; SaveOptions then hands the values to DataManager. Key rebinding is
 * split across frames: setButtonControls only marks a button, and Update waits for the next key
 * press, stores it and restores the UI. On mobile platforms the panel switches itself off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuOptions : MonoBehaviour
{
    public EventSystem eventSystem;
    public GameObject firstSelectedObject;
    /// <summary>
    /// Set when the panel is opened from the pause menu. Rebinding then runs at time scale 1 while
    /// it waits and sets it back to 0 when done.
    /// </summary>
    public bool underPause;
    public Dropdown dropdownResolution;
    public Dropdown dropdownQuality;
    public Toggle toggleFullscreen;
    public Toggle toggleVSync;
    public Slider sliderMaster;
    public Slider sliderSFX;
    public Slider sliderMusic;
    public Toggle toggleFpsCounter;
    /// <summary>
    /// Only entries 4, 5 and 6 are read here, as the shoot, jump and pick key buttons, so the array
    /// needs at least seven entries.
    /// </summary>
    public Button[] buttonsControls;
    public Button buttonApply;

    /// <summary>
    /// Filled on enable in dropdown order, because SetResolution uses the dropdown index directly
    /// into this array.
    /// </summary>
    private Resolution[] resolutions;
    private string[] qualityNames;

    /// <summary>
    /// Seconds that must pass after rebinding starts before a key press is accepted, so the press
    /// that chose the button is not taken as the new key.
    /// </summary>
    private float rebindPause = 0.1f;
    private DataManager dataManager = new DataManager();
    /// <summary>
    /// Non-null only while a control key is waiting to be rebound; Update acts only then.
    /// </summary>
    private GameObject currentButtonControls = null;

    private void OnEnable()
    {
        // Deactivate button option on touch devices
        if (Application.isMobilePlatform)
        {
            // Setting the object inactive here skips all of the setup below on mobile.
            gameObject.SetActive(false);
        }
        else
        {
            eventSystem.SetSelectedGameObject(firstSelectedObject);

            // Available resolutions on display device
            resolutions = Screen.resolutions;

            // Delete possible already existing options in the dropdown 
            dropdownResolution.ClearOptions();

            // Insert new options in dropdown
            List<string> optionsResolution = new List<string>();
            // Stays 0 when the configured size is not listed, so the first entry is shown. If
            // several entries share the size, for example at different refresh rates, the last one
            // wins.
            int resolutionValue = 0;

            for (int i = 0; i < resolutions.Length; i++)
            {
                string res = resolutions[i].width.ToString() + " x " + resolutions[i].height.ToString();
                optionsResolution.Add(res);

                // Sets this options to the current resolution by checking a known list of resolutions
                if (resolutions[i].width == Config.resolutionWidth && resolutions[i].height == Config.resolutionHeight)
                {
                    resolutionValue = i;
                }
            }

            dropdownResolution.AddOptions(optionsResolution);
            // Assigning value raises onValueChanged when it differs from the old value, so any
            // bound handler runs during setup. The Apply button is switched off only after all of
            // these assignments.
            dropdownResolution.value = resolutionValue;
            dropdownResolution.RefreshShownValue();

            // Delete possible already existing options in the dropdown
            dropdownQuality.ClearOptions();

            // Available quality settings
            qualityNames = QualitySettings.names;

            // Insert new options in dropdown
            List<string> optionsQuality = new List<string>();			

            for (int i = 0; i < qualityNames.Length; i++)
            {
                string qua = qualityNames[i];
                optionsQuality.Add(qua);
            }

            dropdownQuality.AddOptions(optionsQuality);
            // Config.qualityLevel is used as an index into the names just added, which keep the
            // QualitySettings order.
            dropdownQuality.value = Config.qualityLevel;
            dropdownQuality.RefreshShownValue();

            // Check current fullscreen mode
            if (Config.fullscreenMode)
            {
                toggleFullscreen.isOn = true;
            }
            else
            {
                toggleFullscreen.isOn = false;
            }

            // Check current vertical sync setting
            if (Config.verticalSync == 1)
            {
                // Any stored vSyncCount other than 1 shows as off.
                toggleVSync.isOn = true;
            }
            else
            {
                toggleVSync.isOn = false;
            }

            // Set the current volume
            sliderMaster.value = Config.volumeMaster;
            // Config volumes hold values read back from the audio mixer, so the sliders show them
            // in the mixer's own units.
            sliderSFX.value = Config.volumeSound;
            sliderMusic.value = Config.volumeMusic;

            // Check current fpsDisplay setting
            if (Config.fpsCounter == true)
            {
                toggleFpsCounter.isOn = true;
            }
            else
            {
                toggleFpsCounter.isOn = false;
            }

            // Get current control keys and make the text visible
            buttonsControls[4].transform.Find("Text").GetComponent<Text>().text = Config.buttonShoot.ToString();
            // Labels use KeyCode.ToString, the same text Update writes after a rebind.
            buttonsControls[5].transform.Find("Text").GetComponent<Text>().text = Config.buttonJump.ToString();
            buttonsControls[6].transform.Find("Text").GetComponent<Text>().text = Config.buttonPick.ToString();

            // Deactivate apply button
            buttonApply.interactable = false;
        }
    }

    private void Update()
    {
        if (currentButtonControls != null)
        {
            if (underPause)
            {
                // Set time scale temporarily 1 for using virtual joypad after pressing the button for a control key
                Time.timeScale = 1;
            }

            // The waiting state is applied again every frame. The hidden cursor and disabled
            // EventSystem keep the awaited key press from moving focus or pressing another UI
            // element.
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            eventSystem.gameObject.SetActive(false);

            // The button turns red and its label becomes an ellipsis while it waits for a key.
            currentButtonControls.GetComponent<Image>().color = new Color32(255, 0, 0, 255);
            currentButtonControls.transform.Find("Text").GetComponent<Text>().text = "...";

            // Needs both a fresh key press this frame and an elapsed guard time; until then the
            // guard counts down.
            if (Input.anyKeyDown && rebindPause <= 0)
            {
                // KeyCode also lists mouse and joystick buttons, so those can be bound too.
                var values = System.Enum.GetValues(typeof(KeyCode));

                // Keys which cannot be assigned to a control key
                if (!Input.GetKeyDown(KeyCode.UpArrow) && !Input.GetKeyDown(KeyCode.LeftArrow) && !Input.GetKeyDown(KeyCode.DownArrow) && !Input.GetKeyDown(KeyCode.RightArrow) && !Input.GetKeyDown(KeyCode.W) && !Input.GetKeyDown(KeyCode.A) && !Input.GetKeyDown(KeyCode.S) && !Input.GetKeyDown(KeyCode.D))
                {
                    // Gets name of clicked button
                    if (currentButtonControls.name == "ButtonShoot")
                    {
                        // Escape clears the key
                        if (!Input.GetKeyDown(KeyCode.Escape))
                        {
                            // Every KeyCode is tested; when several are down in the same frame,
                            // the last one in enum order is stored.
                            foreach (KeyCode key in values)
                            {
                                if (Input.GetKeyDown(key))
                                {
                                    Config.buttonShoot = key;
                                }
                            }
                        }
                        else
                        {
                            Config.buttonShoot = KeyCode.None;
                        }

                        // The label is rewritten from Config, so it shows the new key, or None
                        // after Escape.
                        currentButtonControls.transform.Find("Text").GetComponent<Text>().text = Config.buttonShoot.ToString();
                    }
                    else if (currentButtonControls.name == "ButtonJump")
                    {
                        // Same rules as the shoot key: Escape stores KeyCode.None, otherwise the
                        // pressed key is stored.
                        if (!Input.GetKeyDown(KeyCode.Escape))
                        {
                            foreach (KeyCode key in values)
                            {
                                if (Input.GetKeyDown(key))
                                {
                                    Config.buttonJump = key;
                                }
                            }
                        }
                        else
                        {
                            Config.buttonJump = KeyCode.None;
                        }

                        currentButtonControls.transform.Find("Text").GetComponent<Text>().text = Config.buttonJump.ToString();
                    }
                    else if (currentButtonControls.name == "ButtonPick")
                    {
                        // Same rules for the pick key.
                        if (!Input.GetKeyDown(KeyCode.Escape))
                        {
                            foreach (KeyCode key in values)
                            {
                                if (Input.GetKeyDown(key))
                                {
                                    Config.buttonPick = key;
                                }
                            }
                        }
                        else
                        {
                            Config.buttonPick = KeyCode.None;
                        }

                        currentButtonControls.transform.Find("Text").GetComponent<Text>().text = Config.buttonPick.ToString();
                    }
                }
                else
                {
                    // A refused key keeps the assigned key, so its name is shown again
                    currentButtonControls.transform.Find("Text").GetComponent<Text>().text = (currentButtonControls.name == "ButtonShoot" ? Config.buttonShoot : currentButtonControls.name == "ButtonJump" ? Config.buttonJump : Config.buttonPick).ToString();
                }

                // Leaving the waiting state undoes each step applied above: white colour, free
                // cursor, EventSystem back on, and focus returned to the same button.
                currentButtonControls.GetComponent<Image>().color = new Color32(255, 255, 255, 255);

                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                eventSystem.gameObject.SetActive(true);

                eventSystem.SetSelectedGameObject(currentButtonControls);

                // Re-arms the guard for the next rebind.
                rebindPause = 0.1f;

                // Under pause the time scale is set to 0 here, regardless of its value before the
                // rebind began.
                if (underPause)
                {
                    // Reset the time scale to prevent messing up the animations
                    Time.timeScale = 0f;
                }

                // Clearing the button ends the rebind. Update does nothing more until
                // setButtonControls is called again.
                currentButtonControls = null;
            }
            else
            {
                rebindPause -= Time.deltaTime;
            }
        }
    }

    public void SetResolution(int resolutionIndex)
    {
        // The index must lie within the array read on enable; the current fullscreen state is
        // kept.
        Resolution resolution = resolutions[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
        Config.resolutionWidth = resolution.width;
        Config.resolutionHeight = resolution.height;

        // Interactable apply button
        buttonApply.interactable = true;
    }

    public void SetQuality(int qualityIndex)
    {
        // Changing the quality level can also change vSyncCount to that level's own setting, so
        // the stored vertical sync is applied again right after.
        QualitySettings.SetQualityLevel(qualityIndex);
        QualitySettings.vSyncCount = Config.verticalSync;
        // The level is read back from the engine rather than taken from the argument, so Config
        // holds what was actually applied.
        Config.qualityLevel = QualitySettings.GetQualityLevel();

        // Interactable apply button
        buttonApply.interactable = true;
    }

    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
        Config.fullscreenMode = isFullscreen;

        // Interactable apply button
        buttonApply.interactable = true;
    }

    public void SetVerticalSync(bool isVerticalSync)
    {
        if (isVerticalSync)
        {
            // Only 0 and 1 are used: off, or sync on every vertical blank.
            QualitySettings.vSyncCount = 1;			
        }
        else
        {
            QualitySettings.vSyncCount = 0;
        }

        Config.verticalSync = QualitySettings.vSyncCount;

        // Interactable apply button
        buttonApply.interactable = true;
    }

    public void setVolumeMaster(float volumeMaster)
    {
        // Writes the mixer's exposed parameter, then reads it back into Config, so Config stores
        // what the mixer holds; the parameter name must exist in the mixer.
        AudioManager.instance.audioMixer.SetFloat("volumeMaster", volumeMaster);
        AudioManager.instance.audioMixer.GetFloat("volumeMaster", out Config.volumeMaster);

        // Interactable apply button
        buttonApply.interactable = true;
    }

    public void setVolumeSound(float volumeSound)
    {
        // Same write and read-back for the sound effects parameter.
        AudioManager.instance.audioMixer.SetFloat("volumeSound", volumeSound);
        AudioManager.instance.audioMixer.GetFloat("volumeSound", out Config.volumeSound);

        // Interactable apply button
        buttonApply.interactable = true;
    }

    public void setVolumeMusic(float volumeMusic)
    {
        // Same write and read-back for the music parameter.
        AudioManager.instance.audioMixer.SetFloat("volumeMusic", volumeMusic);
        AudioManager.instance.audioMixer.GetFloat("volumeMusic", out Config.volumeMusic);

        // Interactable apply button
        buttonApply.interactable = true;
    }

    public void SetFpsCounter(bool isFpsCounter)
    {
        Config.fpsCounter = isFpsCounter;

        // Interactable apply button
        buttonApply.interactable = true;
    }

    public void setButtonControls(GameObject button)
    {
        // Only marks the button. Update waits for the key and stores it on later frames.
        currentButtonControls = button;

        // Interactable apply button
        buttonApply.interactable = true;
    }

    public void SaveOptions()
    {
        // The setters above already applied each change to the engine and Config, so this step
        // only passes them to DataManager.
        dataManager.SaveConfig();

        // Deactivate apply button
        buttonApply.interactable = false;

        eventSystem.SetSelectedGameObject(firstSelectedObject);
    }

    public void LoadOptions()
    {
        // The controls on this panel are not refreshed here; OnEnable copies Config into them the
        // next time the panel opens.
        dataManager.LoadConfig();
    }
}
