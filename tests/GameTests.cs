/*
 * Plays scenarios through the text commands that Program.Run accepts (look, press, click, hover,
 * ui, wait) and checks what the game shows and keeps. The checks cover puzzles, inventory, sound
 * and screen settings. Each test gets a fresh game through Program.Start, with PlayerPrefs pointed
 * at its own temporary file. A second Program.Start inside a test keeps that file, so it acts as a
 * relaunch that must restore saved settings. Scene objects are found by name with Room.Find, and
 * the prompt and notification texts are read from their TextMeshPro components.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Состояние движка статическое, как в Unity: тесты идут по одному
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so every test gets its own file name and saved
    /// settings never leak between tests.
    /// </summary>
    private readonly string prefsFile = Path.Combine(Path.GetTempPath(), "escape-room-prefs-" + Guid.NewGuid() + ".txt");

    public GameTests()
    {
        // The PlayerPrefs stub reads this variable on every access, so it must be set before
        // Program.Start loads settings.
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefsFile);
        Program.Start();
    }

    /// <summary>
    /// Commands run strictly in the given order, one Program.Run call each, so later checks see the
    /// effects of all earlier commands.
    /// </summary>
    private static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    private static T Get<T>(string name) where T : Component
    {
        return Room.Find(name).GetComponent<T>();
    }

    private static string Notification
    {
        get { return Get<TextMeshProUGUI>("NotificationText").text; }
    }

    /// <summary>
    /// Null means the interaction text is hidden. Assert.Null(Prompt) therefore checks that no
    /// interaction is offered, not that the text is empty.
    /// </summary>
    private static string Prompt
    {
        get { return Get<TextMeshProUGUI>("InteractionText").enabled ? Get<TextMeshProUGUI>("InteractionText").text : null; }
    }

    private static Inventory Inventory
    {
        get { return Get<Inventory>("Player"); }
    }

    [Fact]
    public void PickUpItem()
    {
        Play("look DoorKey");
        Assert.Equal("[E] Взять Ключ от двери", Prompt);
        Play("press E");
        Assert.True(Inventory.HasKey(1));
        Assert.False(Room.Find("DoorKey").activeSelf);
        Assert.Equal("Предмет 'Ключ от двери' добавлен в инвентарь", Notification);
    }

    [Fact]
    public void InventoryHoldsSixItems()
    {
        // Seven pickups against six slots. The seventh, the candle, must be refused and stay in
        // the room.
        foreach (string item in new[] { "DoorKey", "CasketKey", "SafeKey", "ExitKey", "Crowbar", "Book", "Candle" })
        {
            Play("look " + item, "press E");
        }
        Assert.Equal("Инвентарь полон!", Notification);
        Assert.True(Room.Find("Candle").activeSelf);
        Assert.Equal(6, Inventory.GetAllItems().Count);
    }

    [Fact]
    public void SelectItemIntoHand()
    {
        Play("look Apple", "press E", "press I");
        Assert.True(Room.Find("InventoryPanel").activeSelf);
        // Hovering makes the slot's only child visible. Single() also fails if the slot has more
        // than one child.
        Play("hover Slot_0");
        Assert.True(Room.Find("Slot_0").transform.Cast<Transform>().Single().gameObject.activeSelf);
        Play("ui Slot_0 click");
        Assert.False(Room.Find("InventoryPanel").activeSelf);
        Assert.Equal("AppleModel(Clone)", Room.Find("HandPoint").transform.Cast<Transform>().Single().name);
        // Pressing the number of the slot already in hand puts the item away and empties the hand
        // point.
        Play("press Alpha1");
        Assert.Null(Inventory.GetSelectedItem());
        Assert.Empty(Room.Find("HandPoint").transform.Cast<Transform>());
    }

    [Fact]
    public void DoorOpensWithSelectedKeyOnly()
    {
        // Having the key in the inventory is not enough: pressing E on the door without selecting
        // the key leaves it locked.
        Play("look DoorKey", "press E", "look Door", "press E");
        Assert.True(Get<Door>("Door").isLocked);
        Play("press Alpha1", "press E");
        Assert.False(Get<Door>("Door").isLocked);
        // Unlocking uses up the key.
        Assert.False(Inventory.HasKey(1));
        Play("press E", "wait 1");
        Assert.True(Get<Door>("Door").isOpen);
        // A 90 degree turn about Y takes forward (0, 0, 1) to (1, 0, 0), which is the door's open
        // pose after one second.
        Assert.Equal(Quaternion.Euler(0f, 90f, 0f) * Vector3.forward, Room.Find("Door").transform.forward);
    }

    [Fact]
    public void RestoredKeyOpensDoor()
    {
        // Builds the key from data alone, as a restore would. Id 1 is the door key's id, as
        // PickUpItem shows, and that is enough for the door to accept it.
        Inventory.AddItemByData(new ItemData { itemID = 1, itemName = "Ключ от двери", isKey = true });
        Play("press Alpha1", "look Door", "press E");
        Assert.False(Get<Door>("Door").isLocked);
    }

    [Fact]
    public void CasketUnlocksThenOpensLid()
    {
        // The first E with the key selected only unlocks the casket. Opening the lid needs a
        // second E.
        Play("look CasketKey", "press E", "press Alpha1", "look Casket", "press E");
        Assert.False(Get<Chest>("Casket").isLocked);
        Assert.False(Get<Chest>("Casket").isOpen);
        Play("press E", "wait 1");
        Assert.True(Get<Chest>("Casket").isOpen);
        Assert.NotEqual(Vector3.forward, Room.Find("CasketLid").transform.forward);
    }

    [Fact]
    public void TrapdoorNeedsCrowbar()
    {
        // The apple is selected, so the trapdoor refuses it and names the crowbar.
        Play("look Apple", "press E", "press Alpha1", "look Trapdoor", "press E");
        Assert.Equal("Люк заперт! Нужен лом. Выберите лом в инвентаре (I) и нажмите E", Notification);
        // The crowbar lands in slot 2 behind the apple, hence Alpha2. Two presses of E are needed
        // before the trapdoor reports open.
        Play("look Crowbar", "press E", "press Alpha2", "look Trapdoor", "press E", "press E");
        Assert.True(Get<Trapdoor>("Trapdoor").isOpen);
    }

    [Fact]
    public void DrawerSlidesOutAndBack()
    {
        Vector3 closed = Room.Find("Drawer").transform.position;
        Play("look Trapdoor", "look Drawer", "press E", "wait 1");
        Assert.True(Get<Drawer>("Drawer").isOpen);
        // The drawer slides out 0.4 units, compared to three decimal places. The next check
        // requires it to come back exactly to its closed position.
        Assert.Equal(0.4f, (Room.Find("Drawer").transform.position - closed).magnitude, 3);
        Play("press E", "wait 1");
        Assert.False(Get<Drawer>("Drawer").isOpen);
        Assert.Equal(closed, Room.Find("Drawer").transform.position);
    }

    [Fact]
    public void NoteShowsItsText()
    {
        Play("look Note", "press E");
        Assert.Equal(Get<Note>("Note").noteText, Notification);
        // The note text is still visible after 3 seconds and hidden by 6 seconds in total.
        Play("wait 3");
        Assert.True(Get<TextMeshProUGUI>("NotificationText").enabled);
        Play("wait 3");
        Assert.False(Get<TextMeshProUGUI>("NotificationText").enabled);
    }

    [Fact]
    public void BookGoesOnShelf()
    {
        Play("look BookShelf", "press E");
        Assert.Equal("Нужна книга для полки", Prompt);
        // StartsWith because the notification adds more text after this phrase.
        Assert.StartsWith("Нужна книга для полки!", Notification);
        Play("look Book", "press E", "press Alpha1", "look BookShelf");
        Assert.Equal("[E] Поставить книгу на полку", Prompt);
        Play("press E");
        Assert.True(Room.Find("ShelfBook").activeSelf);
        // Shelving the book uses it up, leaving the inventory empty.
        Assert.Empty(Inventory.GetAllItems());
    }

    [Fact]
    public void SafeOpensWithItsKey()
    {
        Play("look Safe", "press E");
        Assert.Equal("Сейф заперт! Выберите ключ в инвентаре (I) и нажмите E", Notification);
        Play("look SafeKey", "press E", "press Alpha1", "look Safe", "press E");
        Assert.True(Get<Safe>("Safe").isOpen);
        Assert.Empty(Inventory.GetAllItems());
        Play("look away", "look Safe");
        // After opening, looking away and back offers no prompt, so the safe cannot be used again.
        Assert.Null(Prompt);
    }

    [Fact]
    public void ExitDoorLoadsNextLevelWithKey()
    {
        Play("look ExitDoor", "press E");
        Assert.Equal("Нужен ключ от выхода", Prompt);
        // An empty scene name is what Engine.Reset sets, so the level has not changed yet.
        Assert.Equal("", SceneManager.GetActiveScene().name);
        // The exit key is never selected here: carrying it is enough for the exit door.
        Play("look ExitKey", "press E", "look ExitDoor");
        Assert.Equal("[E] Перейти на следующий уровень", Prompt);
        Play("press E");
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StatueTurnsByStep()
    {
        Play("look Statue", "press E", "press E");
        // Two presses leave the statue facing (0, 0, -1).
        Assert.Equal(new Vector3(0f, 0f, -1f), Room.Find("Statue").transform.forward);
    }

    [Fact]
    public void LeverShowsItsItemOnce()
    {
        Play("look Lever", "press E");
        Assert.True(Room.Find("LeverPrize").activeSelf);
        Play("look away", "look Lever");
        // No prompt on a second look, so the lever gives its item only once.
        Assert.Null(Prompt);
    }

    [Fact]
    public void GhostFleesFromCandleOnly()
    {
        Play("look Ghost", "click");
        Assert.Equal("Сначала выберите предмет в инвентаре (I)", Notification);
        // The apple takes slot 1 and the candle slot 2.
        Play("look Apple", "press E", "look Candle", "press E", "press Alpha1", "look Ghost", "click");
        Assert.Equal("Предмет 'Яблоко' не помогает против привидения", Notification);
        Play("press Alpha2", "click");
        // The ghost is gone from the scene, and the candle is used up, leaving only the apple.
        Assert.Null(Room.Find("Ghost"));
        Assert.Single(Inventory.GetAllItems());
    }

    [Fact]
    public void PianoMelodyShowsPrize()
    {
        Play("look Piano", "press E");
        Assert.Equal("Нажмите на клавиши в правильной последовательности", Notification);
        // Неверная нота сбрасывает набранное
        Play("look PianoKey2", "click", "look PianoKey1", "click");
        foreach (int key in new[] { 2, 0, 3, 1 })
        {
            Play("look PianoKey" + key, "click");
        }
        // The prize appears only after a delay, hence the 1.1 second wait.
        Assert.False(Room.Find("PianoPrize").activeSelf);
        Play("wait 1.1");
        Assert.True(Room.Find("PianoPrize").activeSelf);
    }

    [Fact]
    public void EscapePausesGameAndMusic()
    {
        // The second AudioSource on the sound manager is the music. The first, taken in
        // SoundControls, carries the effects.
        AudioSource music = Room.Find("SoundManager").GetComponents<AudioSource>()[1];
        Assert.True(music.isPlaying);
        Play("press Escape");
        Assert.Equal(0f, Time.timeScale);
        Assert.False(music.isPlaying);
        Play("press Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(music.isPlaying);
        // Выключенная кнопкой музыка после паузы не играет
        Play("ui MusicButton click", "press Escape", "press Escape");
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void SoundControls()
    {
        AudioSource music = Room.Find("SoundManager").GetComponents<AudioSource>()[1];
        AudioSource effects = Room.Find("SoundManager").GetComponents<AudioSource>()[0];
        Play("ui MusicSlider 0");
        Assert.False(music.isPlaying);
        // Track2 is only playing after 2.1 seconds, and it keeps the 0.8 volume set before the
        // switch.
        Play("ui MusicSlider 0.8", "ui NextTrackButton click", "wait 2.1");
        Assert.Equal("Track2", music.clip.name);
        Assert.Equal(0.8f, music.volume);
        Play("ui MusicButton click");
        Assert.Equal("MusicOffIcon", Get<Image>("MusicButton").sprite.name);
        // Кнопка звука возвращает прежнюю громкость эффектов
        Play("ui EffectsSlider 0.3", "ui SoundButton click");
        // Muting drops the effects to 0. Unmuting must restore 0.3 both on the source and on the
        // slider.
        Assert.Equal(0f, effects.volume);
        Assert.Equal("SoundOffIcon", Get<Image>("SoundButton").sprite.name);
        Play("ui SoundButton click");
        Assert.Equal(0.3f, effects.volume);
        Assert.Equal(0.3f, Get<Slider>("EffectsSlider").value);

        // Музыка сохранена выключенной: после перезапуска кнопка её включает
        Program.Start();
        Play("ui MusicButton click");
        Assert.True(Room.Find("SoundManager").GetComponents<AudioSource>()[1].isPlaying);
    }

    [Fact]
    public void ScreenSettingsShowWhatIsInForce()
    {
        // Defaults before any saved settings: full screen on, quality 3, resolution index 3.
        Assert.True(Get<Toggle>("FullscreenToggle").isOn);
        Assert.Equal(3, Get<TMP_Dropdown>("QualityDropdown").value);
        Assert.Equal(3, Get<TMP_Dropdown>("ResolutionDropdown").value);
        Play("ui ResolutionDropdown 1", "ui QualityDropdown 5", "ui FullscreenToggle false");
        // Resolution entry 1 is 1366 x 768 with the monitor set up by Program.Start.
        Assert.Equal(new[] { 1366, 768 }, new[] { Screen.width, Screen.height });

        // Следующий запуск: монитор снова в исходном режиме, сохранённые настройки применяются и видны
        Program.Start();
        Assert.Equal(new[] { 1366, 768 }, new[] { Screen.width, Screen.height });
        Assert.False(Screen.fullScreen);
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Assert.False(Get<Toggle>("FullscreenToggle").isOn);
        Assert.Equal(5, Get<TMP_Dropdown>("QualityDropdown").value);
        Assert.Equal(1, Get<TMP_Dropdown>("ResolutionDropdown").value);
    }

    [Fact]
    public void ScreenResetsToDefaultResolution()
    {
        // Reset goes back to the 1920 wide default from a non-default choice and saves it, since
        // it survives the restart below.
        Play("ui ResolutionDropdown 0", "ui ResetButton click");
        Assert.Equal(1920, Screen.width);
        Program.Start();
        Assert.Equal(1920, Screen.width);
        Play("ui FullscreenButton click");
        Assert.False(Screen.fullScreen);
        // Reset all turns full screen back on and updates the toggle to match.
        Play("ui ResetAllButton click");
        Assert.True(Screen.fullScreen);
        Assert.True(Get<Toggle>("FullscreenToggle").isOn);
    }
}
