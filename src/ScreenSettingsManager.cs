/*
 * Builds the screen settings UI from the display modes whose aspect ratio is close to a target. On
 * Start it restores fullscreen, resolution and quality from PlayerPrefs and applies them. Start
 * runs InitializeUI, LoadSettings and ApplySettings in that order, so the dropdowns are filled and
 * given provisional indices before the saved values load, and afterwards the widgets are re-synced
 * without firing their listeners. The dropdown and toggle listeners apply each change at once and
 * persist all three values together through SaveSettings. The resolution index always refers to
 * the filtered, width-sorted array, not to Screen.resolutions.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScreenSettingsManager : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private Toggle fullscreenToggle;
    [SerializeField] private TMP_Dropdown resolutionDropdownTMPro;
    [SerializeField] private TMP_Dropdown qualityDropdownTMPro;

    [Header("Settings")]
    [SerializeField] private bool saveSettings = true;
    /// <summary>
    /// Each display mode's width divided by its height is compared with this ratio; 16/9 is about
    /// 1.778, so with the 0.05 tolerance 1366 x 768 (1.779) passes while 1280 x 1024 (1.25) is
    /// dropped.
    /// </summary>
    [SerializeField] private float targetAspectRatio = 16f / 9f;
    [SerializeField] private float aspectTolerance = 0.05f;

    /// <summary>
    /// Display modes that passed the aspect filter, one entry per width and height, sorted by
    /// width; every stored resolution index points into this array.
    /// </summary>
    private Resolution[] filteredResolutions;
    private bool isFullscreen = false;
    private int currentResolutionIndex = 0;
    private int currentQualityIndex = 0;

    private const string FULLSCREEN_KEY = "Fullscreen";
    private const string RESOLUTION_KEY = "Resolution";
    private const string QUALITY_KEY = "Quality";

    void Start()
    {
        InitializeUI();
        LoadSettings();
        ApplySettings();

        // UI заполнялся до загрузки настроек – показываем значения, которые действуют
        if (fullscreenToggle != null)
            fullscreenToggle.SetIsOnWithoutNotify(isFullscreen);
        if (resolutionDropdownTMPro != null)
            resolutionDropdownTMPro.SetValueWithoutNotify(currentResolutionIndex);
        if (qualityDropdownTMPro != null)
            qualityDropdownTMPro.SetValueWithoutNotify(currentQualityIndex);
    }

    private void LoadSettings()
    {
     
        // The fullscreen key serves as the marker that a full set was stored before. If the
        // resolution or quality key is absent, that value falls back to the index already computed
        // or to the current quality level.
        if (saveSettings && PlayerPrefs.HasKey(FULLSCREEN_KEY))
        {
            isFullscreen = PlayerPrefs.GetInt(FULLSCREEN_KEY) == 1;
            currentResolutionIndex = PlayerPrefs.GetInt(RESOLUTION_KEY, currentResolutionIndex);
            currentQualityIndex = PlayerPrefs.GetInt(QUALITY_KEY, QualitySettings.GetQualityLevel());
        }
        else
        {
           
            // On a first run the current window state becomes the setting. The resolution index is
            // left as SetCurrentResolutionIndex chose it during InitializeUI, and saving right
            // away makes the next launch take the branch above.
            isFullscreen = Screen.fullScreen;
            currentQualityIndex = QualitySettings.GetQualityLevel();
            SaveSettings();
        }
    }

    private void SaveSettings()
    {
        // With saving switched off nothing is written, so LoadSettings keeps taking the first-run
        // branch.
        if (!saveSettings) return;

        PlayerPrefs.SetInt(FULLSCREEN_KEY, isFullscreen ? 1 : 0);
        PlayerPrefs.SetInt(RESOLUTION_KEY, currentResolutionIndex);
        PlayerPrefs.SetInt(QUALITY_KEY, currentQualityIndex);
        PlayerPrefs.Save();
    }

    private void InitializeUI()
    {
        FilterResolutionsByAspectRatio();

   
        if (resolutionDropdownTMPro != null)
        {
            resolutionDropdownTMPro.ClearOptions();
            List<string> resolutionOptions = new List<string>();

            // Option order matches filteredResolutions, so a dropdown value is used directly as an
            // index into that array.
            for (int i = 0; i < filteredResolutions.Length; i++)
            {
                string option = $"{filteredResolutions[i].width} x {filteredResolutions[i].height} @ {filteredResolutions[i].refreshRate}Hz";
                resolutionOptions.Add(option);
            }

            resolutionDropdownTMPro.AddOptions(resolutionOptions);
            SetCurrentResolutionIndex();
            // Assigned before the listener is attached, so this initial value does not trigger
            // OnResolutionChanged.
            resolutionDropdownTMPro.value = currentResolutionIndex;
            resolutionDropdownTMPro.RefreshShownValue();
            resolutionDropdownTMPro.onValueChanged.AddListener(OnResolutionChanged);
        }


        if (qualityDropdownTMPro != null)
        {
            qualityDropdownTMPro.ClearOptions();
            List<string> qualityOptions = new List<string>(QualitySettings.names);
            qualityDropdownTMPro.AddOptions(qualityOptions);
            qualityDropdownTMPro.value = currentQualityIndex;
            qualityDropdownTMPro.RefreshShownValue();
            qualityDropdownTMPro.onValueChanged.AddListener(OnQualityChanged);
        }


        if (fullscreenToggle != null)
        {
            // isFullscreen still holds its field default here because LoadSettings has not run
            // yet; Start corrects the toggle afterwards.
            fullscreenToggle.isOn = isFullscreen;
            fullscreenToggle.onValueChanged.AddListener(OnFullscreenChanged);
        }
    }

    private void FilterResolutionsByAspectRatio()
    {
        Resolution[] allResolutions = Screen.resolutions;
        List<Resolution> tempList = new List<Resolution>();

        foreach (Resolution res in allResolutions)
        {
            float aspectRatio = (float)res.width / res.height;

            if (Mathf.Abs(aspectRatio - targetAspectRatio) <= aspectTolerance)
            {
        
                // Only the first mode seen for each width and height is kept, so of several
                // refresh rates for 1920 x 1080 the list holds whichever one Screen.resolutions
                // reports first.
                bool exists = false;
                foreach (Resolution existing in tempList)
                {
                    if (existing.width == res.width && existing.height == res.height)
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    tempList.Add(res);
                }
            }
        }

   
        // Ascending width order lets the fallbacks here and in the reset methods treat the last
        // entry as the widest.
        tempList.Sort((a, b) => a.width.CompareTo(b.width));
        filteredResolutions = tempList.ToArray();
    }

    private void SetCurrentResolutionIndex()
    {
        // The list is empty when no display mode falls within the tolerance; index 0 is kept and
        // ApplySettings then skips the resolution change.
        if (filteredResolutions == null || filteredResolutions.Length == 0)
        {
            currentResolutionIndex = 0;
            return;
        }

    
        // Priority order: the mode matching the current window size, then the saved index if it is
        // below the array length, then 1920 x 1080, then the widest entry.
        for (int i = 0; i < filteredResolutions.Length; i++)
        {
            if (filteredResolutions[i].width == Screen.width &&
                filteredResolutions[i].height == Screen.height)
            {
                currentResolutionIndex = i;
                return;
            }
        }


        if (saveSettings && PlayerPrefs.HasKey(RESOLUTION_KEY))
        {
            int savedIndex = PlayerPrefs.GetInt(RESOLUTION_KEY, 0);
            if (savedIndex < filteredResolutions.Length)
            {
                currentResolutionIndex = savedIndex;
                return;
            }
        }


        for (int i = 0; i < filteredResolutions.Length; i++)
        {
            if (filteredResolutions[i].width == 1920 && filteredResolutions[i].height == 1080)
            {
                currentResolutionIndex = i;
                return;
            }
        }

        currentResolutionIndex = filteredResolutions.Length - 1;
    }

    private void ApplySettings()
    {
     
        // Resolution is set only when the index fits the filtered array; otherwise the window
        // keeps its size, but quality and fullscreen are still applied.
        if (filteredResolutions != null && filteredResolutions.Length > 0 &&
            currentResolutionIndex < filteredResolutions.Length)
        {
            Resolution res = filteredResolutions[currentResolutionIndex];
            Screen.SetResolution(res.width, res.height, isFullscreen, res.refreshRate);
        }


        QualitySettings.SetQualityLevel(currentQualityIndex);


        // Applied separately so that fullscreen takes effect even when the resolution step above
        // was skipped.
        Screen.fullScreen = isFullscreen;

        Debug.Log($"Settings applied: {Screen.width}x{Screen.height} | Fullscreen: {isFullscreen} | Quality: {QualitySettings.names[currentQualityIndex]}");
    }

    private void OnFullscreenChanged(bool value)
    {
        isFullscreen = value;
        Screen.fullScreen = isFullscreen;
        SaveSettings();

        Debug.Log($"Fullscreen {(isFullscreen ? "enabled" : "disabled")}");
    }

    private void OnResolutionChanged(int index)
    {
        // Values that do not map to a filtered resolution leave the stored index and the window
        // unchanged.
        if (filteredResolutions == null || index < 0 || index >= filteredResolutions.Length)
            return;

        currentResolutionIndex = index;
        Resolution res = filteredResolutions[index];
        // Passes the current fullscreen flag so that a resolution change does not switch the
        // window mode.
        Screen.SetResolution(res.width, res.height, isFullscreen, res.refreshRate);
        SaveSettings();

        Debug.Log($"Resolution changed to: {res.width}x{res.height} @ {res.refreshRate}Hz");
    }

    private void OnQualityChanged(int index)
    {
        currentQualityIndex = index;
        QualitySettings.SetQualityLevel(index);
        SaveSettings();

        Debug.Log($"Quality changed to: {QualitySettings.names[index]}");
    }


    public void SetFullscreen(bool fullscreen)
    {
        isFullscreen = fullscreen;
        Screen.fullScreen = fullscreen;
        // Setting isOn raises OnFullscreenChanged when the value differs, so the same state is
        // assigned and saved twice.
        if (fullscreenToggle != null)
            fullscreenToggle.isOn = fullscreen;
        SaveSettings();
    }

    public void ToggleFullscreen()
    {
        SetFullscreen(!isFullscreen);
    }

    public void ResetToDefaults()
    {

        // Fullscreen is kept as it is. Resolution falls back to 1920 x 1080 if listed, otherwise
        // to the widest entry scanned; with widths 1280, 1600 and 2560 and no 1920 x 1080, the
        // loop ends on index 2.
        currentQualityIndex = QualitySettings.GetQualityLevel();
        currentResolutionIndex = 0;

        for (int i = 0; i < filteredResolutions.Length; i++)
        {
            if (filteredResolutions[i].width == 1920 && filteredResolutions[i].height == 1080)
            {
                currentResolutionIndex = i;
                break;
            }
            if (filteredResolutions[i].width > filteredResolutions[currentResolutionIndex].width)
            {
                currentResolutionIndex = i;
            }
        }

        ApplySettings();

        // Assigning a dropdown value can raise its listener, which applies and saves; the key
        // deletions below come afterwards and remove whatever those listeners wrote.
        if (resolutionDropdownTMPro != null)
            resolutionDropdownTMPro.value = currentResolutionIndex;
        if (qualityDropdownTMPro != null)
            qualityDropdownTMPro.value = currentQualityIndex;

        if (saveSettings)
        {
            // Keeping only the fullscreen key makes the next LoadSettings take the saved branch,
            // taking resolution from the index chosen at startup and quality from the current
            // quality level.
            PlayerPrefs.DeleteKey(RESOLUTION_KEY);
            PlayerPrefs.DeleteKey(QUALITY_KEY);
            PlayerPrefs.SetInt(FULLSCREEN_KEY, isFullscreen ? 1 : 0);
            PlayerPrefs.Save();
        }

        Debug.Log($"Settings reset: Resolution to default, Fullscreen remains: {isFullscreen}");
    }

    public void ResetAllToDefaults()
    {
 
        // Unlike ResetToDefaults, this forces fullscreen on and updates the toggle as well.
        isFullscreen = true;
        currentQualityIndex = QualitySettings.GetQualityLevel();
        currentResolutionIndex = 0;

        for (int i = 0; i < filteredResolutions.Length; i++)
        {
            if (filteredResolutions[i].width == 1920 && filteredResolutions[i].height == 1080)
            {
                currentResolutionIndex = i;
                break;
            }
            if (filteredResolutions[i].width > filteredResolutions[currentResolutionIndex].width)
            {
                currentResolutionIndex = i;
            }
        }

        ApplySettings();

        if (fullscreenToggle != null)
            fullscreenToggle.isOn = isFullscreen;
        if (resolutionDropdownTMPro != null)
            resolutionDropdownTMPro.value = currentResolutionIndex;
        if (qualityDropdownTMPro != null)
            qualityDropdownTMPro.value = currentQualityIndex;

        // With every key removed, the next LoadSettings takes the first-run branch and adopts the
        // window's fullscreen state at that launch.
        if (saveSettings)
        {
            PlayerPrefs.DeleteKey(FULLSCREEN_KEY);
            PlayerPrefs.DeleteKey(RESOLUTION_KEY);
            PlayerPrefs.DeleteKey(QUALITY_KEY);
        }

        Debug.Log("All settings reset to defaults (Fullscreen: ON)");
    }
}
