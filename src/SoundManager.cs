/*
 * Plays background music and sound effects through two AudioSources on one singleton object, and
 * keeps their on/off state and volumes in PlayerPrefs. Awake claims the instance and creates the
 * sources. Start then loads the stored values into those sources, wires the sliders and buttons,
 * and subscribes to pause events, so the sources must exist before LoadSettings runs. Sliders,
 * buttons and public methods all update the same volume and enabled fields, write them to
 * PlayerPrefs at once and refresh the button icons. Track changes can go through a coroutine that
 * fades the music out, swaps the clip and fades back up to the music volume.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static SoundManager Instance { get; private set; }
    [SerializeField] private List<AudioClip> backgroundMusicTracks = new List<AudioClip>();
    private bool isMusicEnabled = true;
    private bool isSoundEnabled = true;
    private float musicVolume = 0.5f;
    private float soundVolume = 1.0f;

    /// <summary>
    /// The AudioSource demanded by RequireComponent carries effects; musicSource is a second source
    /// added at runtime.
    /// </summary>
    private AudioSource soundEffectsSource;
    private AudioSource musicSource;

    [SerializeField] private Slider musicBGSlider;    
    [SerializeField] private Button musicButton;       

    [SerializeField] private Slider effectSlider;       
    [SerializeField] private Button soundButton;        

    [SerializeField] private Sprite musicOnIcon;        
    [SerializeField] private Sprite musicOffIcon;       
    [SerializeField] private Sprite soundOnIcon;        
    [SerializeField] private Sprite soundOffIcon;       

    /// <summary>
    /// Volumes below this count as off, both for playback and for the button icons.
    /// </summary>
    private const float VOLUME_THRESHOLD = 0.01f;
    private PauseManager _pauseManager;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            if (transform.parent != null)
                transform.SetParent(null);
        }
        else
        {
            // Returning here leaves the duplicate without audio sources, since it is being removed
            // anyway.
            Destroy(gameObject);
            return;
        }
        InitializeAudioSources();
    }

    private void InitializeAudioSources()
    {
        soundEffectsSource = GetComponent<AudioSource>();
        musicSource = gameObject.AddComponent<AudioSource>();
        // Looping with no autoplay, so playback starts only from PlayBackgroundMusic or from the
        // volume and toggle handlers.
        musicSource.loop = true;
        musicSource.playOnAwake = false;
        musicSource.volume = musicVolume;
    }

    void Start()
    {
        LoadSettings();
        SetupSliders();
        SetupButtons();

        // Клип назначается и при выключенной музыке, чтобы кнопка могла её включить
        if (backgroundMusicTracks.Count > 0)
        {
            PlayBackgroundMusic(0);
        }

        _pauseManager = FindAnyObjectByType<PauseManager>();
        if (_pauseManager != null)
        {
            _pauseManager.OnGamePaused += HandleGamePaused;
            _pauseManager.OnGameResumed += HandleGameResumed;
        }
    }

    private void OnDestroy()
    {
        // Looked up again instead of using _pauseManager; removing handlers that were never added
        // has no effect.
        PauseManager pauseManager = FindObjectOfType<PauseManager>();
        if (pauseManager != null)
        {
            pauseManager.OnGamePaused -= HandleGamePaused;
            pauseManager.OnGameResumed -= HandleGameResumed;
        }
    }

    private void HandleGamePaused()
    {
        Debug.Log("Игра на паузе");
        PauseBackgroundMusic(); 
    }

    private void HandleGameResumed()
    {
        Debug.Log("Игра продолжена");
        // Music that the user switched off or turned down below the threshold stays paused after
        // the game resumes.
        if (isMusicEnabled && musicVolume > VOLUME_THRESHOLD)
        {
            ResumeBackgroundMusic();
        }
    }

    private void LoadSettings()
    {
        isSoundEnabled = PlayerPrefs.GetInt("IsSoundEnabled", 1) == 1;
        soundVolume = PlayerPrefs.GetFloat("SoundVolume", 1.0f);
        
        soundEffectsSource.volume = soundVolume;
        
        // LastSoundVolume is what ToggleSoundEffects restores when sound is switched back on. It
        // is seeded on the first run, and it is reset to 0.5 when sound is off and the stored
        // value is near silent, so that re-enabling is audible.
        if (!PlayerPrefs.HasKey("LastSoundVolume"))
        {
            PlayerPrefs.SetFloat("LastSoundVolume", soundVolume);
        }
        else if (!isSoundEnabled && PlayerPrefs.GetFloat("LastSoundVolume", 0f) < VOLUME_THRESHOLD)
        {
            PlayerPrefs.SetFloat("LastSoundVolume", 0.5f);
        }

        isMusicEnabled = PlayerPrefs.GetInt("IsMusicEnabled", 1) == 1;
        musicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
        musicSource.volume = musicVolume;
    }

    private void SetupSliders()
    {
        // Для слайдера музыки
        if (musicBGSlider != null)
        {
            // The value is assigned before the runtime listener is attached, so loading does not
            // call SetMusicVolume and write the same value back.
            musicBGSlider.value = musicVolume;
            musicBGSlider.onValueChanged.RemoveAllListeners();
            musicBGSlider.onValueChanged.AddListener(SetMusicVolume);
        }

        // Для слайдера звуков
        if (effectSlider != null)
        {
            // A disabled effect channel is shown as an empty slider, whatever volume is stored.
            if (!isSoundEnabled)
            {
                effectSlider.value = 0f;
            }
            else
            {
                effectSlider.value = soundVolume;
            }
            effectSlider.onValueChanged.RemoveAllListeners();
            effectSlider.onValueChanged.AddListener(SetSoundVolume);
        }
    }


    private void SetupButtons()
    {
        if (musicButton != null)
        {
            // Clearing first keeps repeated setup from attaching the handler twice.
            musicButton.onClick.RemoveAllListeners();
            musicButton.onClick.AddListener(ToggleBackgroundMusic);
            UpdateMusicButtonIcon();
        }

        if (soundButton != null)
        {
            soundButton.onClick.RemoveAllListeners();
            soundButton.onClick.AddListener(ToggleSoundEffects);
            UpdateSoundButtonIcon();
        }
    }

    private void UpdateMusicButtonIcon()
    {
        if (musicButton != null && musicOnIcon != null && musicOffIcon != null)
        {
            // Используем также порог для отображения иконки
            bool isMusicEffectivelyOff = !isMusicEnabled || musicVolume < VOLUME_THRESHOLD;
            musicButton.image.sprite = isMusicEffectivelyOff ? musicOffIcon : musicOnIcon;
        }
    }

    private void UpdateSoundButtonIcon()
    {
        if (soundButton != null && soundOnIcon != null && soundOffIcon != null)
        {
            // Используем порог для определения состояния
            bool isSoundOff = !isSoundEnabled || soundVolume < VOLUME_THRESHOLD;
            soundButton.image.sprite = isSoundOff ? soundOffIcon : soundOnIcon;
        }
    }

    // Методы для управления фоновой музыкой
    public void PlayBackgroundMusic(int musicIndex, bool fadeTransition = true)
    {
        if (musicIndex >= 0 && musicIndex < backgroundMusicTracks.Count)
        {
            // Fading is used only when something is already playing. Otherwise the clip is swapped
            // at once and started only if music is enabled and audible.
            if (fadeTransition && musicSource.isPlaying)
            {
                StartCoroutine(SwitchMusicWithFade(backgroundMusicTracks[musicIndex]));
            }
            else
            {
                musicSource.clip = backgroundMusicTracks[musicIndex];
                if (isMusicEnabled && musicVolume > VOLUME_THRESHOLD) // Проверяем порог тоже
                {
                    musicSource.Play();
                }
            }
        }
    }

    public void StopBackgroundMusic()
    {
        if (musicSource != null && musicSource.isPlaying)
        {
            musicSource.Stop();
        }
    }

    // ПАУЗИРОВАНИЕ
    public void PauseBackgroundMusic()
    {
        // Pause keeps the playback position, so ResumeBackgroundMusic continues the same track,
        // unlike StopBackgroundMusic.
        if (musicSource != null && musicSource.isPlaying)
        {
            musicSource.Pause();
        }
    }

    // ПРОДОЛЖЕНИЕ
    public void ResumeBackgroundMusic()
    {
        // Does not check isMusicEnabled or the volume; callers such as HandleGameResumed make that
        // decision.
        if (musicSource != null && !musicSource.isPlaying && musicSource.clip != null)
        {
            musicSource.Play();
        }
    }

    
    public void SetMusicVolume(float volume)
    {
        // Playback follows the threshold: 0.005 stops it, and 0.3 starts it if music is enabled,
        // using track 0 when no clip is set. Exactly 0.01 matches neither branch and leaves
        // playback as it is.
        musicVolume = Mathf.Clamp01(volume);
        if (musicSource != null)
        {
            musicSource.volume = musicVolume;

            
            if (musicVolume > VOLUME_THRESHOLD && isMusicEnabled && !musicSource.isPlaying && backgroundMusicTracks.Count > 0)
            {
                if (musicSource.clip == null)
                {
                    musicSource.clip = backgroundMusicTracks[0];
                }
                musicSource.Play();
            }
            else if (musicVolume < VOLUME_THRESHOLD && musicSource.isPlaying)
            {
                musicSource.Stop();
            }
        }

        PlayerPrefs.SetFloat("MusicVolume", musicVolume);
        PlayerPrefs.Save();

        UpdateMusicButtonIcon();
    }

    
    public void SetSoundVolume(float volume)
    {
        // Dragging below the threshold counts as switching sound off. Only audible values are
        // remembered as LastSoundVolume, so the sound button later restores the last level that
        // could be heard.
        soundVolume = Mathf.Clamp01(volume);

        // Определяем, что звук выключен (здесь используем порог)
        if (soundVolume < VOLUME_THRESHOLD)
        {
            isSoundEnabled = false;
        }
        else
        {
            isSoundEnabled = true;
            
            PlayerPrefs.SetFloat("LastSoundVolume", soundVolume);
        }

        if (soundEffectsSource != null)
        {
            soundEffectsSource.volume = soundVolume;
        }


        // The tolerance skips reassigning the slider when this call came from the slider itself,
        // which avoids a redundant change event.
        if (effectSlider != null && Mathf.Abs(effectSlider.value - soundVolume) > 0.001f)
        {
            effectSlider.value = soundVolume;
        }

        PlayerPrefs.SetFloat("SoundVolume", soundVolume);
        PlayerPrefs.Save();
        UpdateSoundButtonIcon();
    }

    public void ToggleSoundEffects()
    {
        // Setting effectSlider.value below raises SetSoundVolume through the slider listener,
        // which recomputes isSoundEnabled from the new volume and saves it; restoring 0.7, for
        // example, leaves sound enabled.
        isSoundEnabled = !isSoundEnabled;

        if (!isSoundEnabled)
        {
            PlayerPrefs.SetFloat("LastSoundVolume", soundVolume);

            soundVolume = 0f;

            if (soundEffectsSource != null)
            {
                soundEffectsSource.volume = 0f;
            }

            
            if (effectSlider != null)
            {
                effectSlider.value = 0f;
            }
        }
        else
        {
            
            // Uses 0.5 if no last volume was ever stored.
            float savedVolume = PlayerPrefs.GetFloat("LastSoundVolume", 0.5f);
            soundVolume = savedVolume;

            if (soundEffectsSource != null)
            {
                soundEffectsSource.volume = savedVolume;
            }

            
            if (effectSlider != null)
            {
                effectSlider.value = savedVolume;
            }
       
        }

        
        PlayerPrefs.SetFloat("SoundVolume", soundVolume);
        PlayerPrefs.SetInt("IsSoundEnabled", isSoundEnabled ? 1 : 0);
        PlayerPrefs.Save();
        UpdateSoundButtonIcon();
    }

    public void ToggleBackgroundMusic()
    {
        if (musicSource.isPlaying)
        {
            PauseBackgroundMusic();
        }
        else
        {
            ResumeBackgroundMusic();
        }

       
        // The enabled flag follows the actual playing state. With no clip assigned,
        // ResumeBackgroundMusic does nothing, so music stays disabled after the click.
        isMusicEnabled = musicSource.isPlaying;
        PlayerPrefs.SetInt("IsMusicEnabled", isMusicEnabled ? 1 : 0);
        PlayerPrefs.Save();

        UpdateMusicButtonIcon();
    }

    
    private IEnumerator SwitchMusicWithFade(AudioClip newClip, float fadeDuration = 1.0f)
    {
        
        // The fade-out is linear from the current volume: with a 1 second duration and a start of
        // 0.6, the volume is about 0.3 after half a second.
        float startVolume = musicSource.volume;
        float t = 0;
       
        while (t < fadeDuration)
        {
            musicSource.volume = Mathf.Lerp(startVolume, 0, t / fadeDuration);
            yield return null;
            t += Time.deltaTime;
        }
        musicSource.Stop();
        // Sourse Settings
        musicSource.clip = newClip;
        // The new clip is assigned even when music is disabled, so a later resume plays it; in
        // that case the fade-in runs on a stopped source and is not heard.
        musicSource.volume = 0;
        if (isMusicEnabled && musicVolume > VOLUME_THRESHOLD)
        {
            musicSource.Play();
        }
        // Fade in
        t = 0;
        while (t < fadeDuration)
        {
            // Reads musicVolume every frame, so a slider change during the fade is followed.
            musicSource.volume = Mathf.Lerp(0, musicVolume, t / fadeDuration);
            yield return null;
            t += Time.deltaTime;
        }
        // The loop ends one step short of t reaching the duration, so the exact target volume is
        // set here.
        musicSource.volume = musicVolume;
    }

    
    public void SwitchMusicWithFade(int musicIndex, float fadeDuration = 1.0f)
    {
        // Unlike PlayBackgroundMusic, this fades even when nothing is playing.
        if (musicIndex >= 0 && musicIndex < backgroundMusicTracks.Count)
        {
            StartCoroutine(SwitchMusicWithFade(backgroundMusicTracks[musicIndex], fadeDuration));
        }
    }

    
    public void PlayNextTrack()
    {
        if (backgroundMusicTracks.Count == 0)
            return;

       
        // IndexOf gives -1 for a clip that is not in the list, which makes the next index 0. With
        // three tracks and index 2 playing, (2 + 1) % 3 wraps to 0.
        int currentIndex = -1;
        if (musicSource.clip != null)
        {
            currentIndex = backgroundMusicTracks.IndexOf(musicSource.clip);
        }

        int nextIndex = (currentIndex + 1) % backgroundMusicTracks.Count;
        PlayBackgroundMusic(nextIndex);
    }
}
