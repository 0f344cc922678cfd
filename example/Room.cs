/*
 * Builds the test room from the game's components and fills their fields as a saved scene would.
 * Build creates the canvas first and the items before the objects, because the lever, the piano
 * and both settings panels look up the prizes and the canvas by name through Find. Thing places
 * objects on rings around the origin, using the same yaw convention as Program.Look. The item IDs
 * given here are the ones that the door, casket, safe, exit, trapdoor, shelf and ghost are set to
 * require.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Одна комната из настоящих классов игры, связанная так, как её связала бы сцена Unity.
// Игрок стоит в центре, предметы и объекты расставлены вокруг на расстоянии вытянутой руки.
public static class Room
{
    /// <summary>
    /// Horizontal distance of every Thing from the origin, and the camera's height above the player
    /// object.
    /// </summary>
    private const float Reach = 2.2f;
    private const float EyeHeight = 1.6f;

    public static void Build()
    {
        Canvas(out TextMeshProUGUI interactionText, out TextMeshProUGUI notificationText, out GameObject inventoryPanel);

        GameObject player = new GameObject("Player");
        GameObject camera = new GameObject("PlayerCamera");
        camera.transform.SetParent(player.transform);
        camera.transform.localPosition = new Vector3(0f, EyeHeight, 0f);
        camera.AddComponent<Camera>();
        GameObject handPoint = new GameObject("HandPoint");
        handPoint.transform.SetParent(camera.transform);
        // Right of, below and in front of the camera; as the camera's child, it moves with the
        // view.
        handPoint.transform.localPosition = new Vector3(0.3f, -0.3f, 0.5f);

        GameObject slotPrefab = new GameObject("SlotPrefab");
        slotPrefab.AddComponent<Image>();

        Inventory inventory = player.AddComponent<Inventory>();
        inventory.inventoryPanel = inventoryPanel;
        inventory.slotPrefab = slotPrefab;
        inventory.handPoint = handPoint.transform;

        PlayerInteraction interaction = player.AddComponent<PlayerInteraction>();
        interaction.interactionText = interactionText;
        interaction.notificationText = notificationText;
        interaction.inventory = inventory;

        // Предметы: нижний ряд
        Item(1, "DoorKey", "Ключ от двери", true, -100f);
        // The IDs in these calls must match the requiredKeyID, bookItemID and fearedItemID values
        // set below: door 1, casket 2, safe 3, exit 4, trapdoor 5 (the crowbar), shelf 6 and ghost
        // 7. Items are 25 degrees apart and sit one unit below eye level.
        Item(2, "CasketKey", "Ключ от шкатулки", true, -75f);
        Item(3, "SafeKey", "Ключ от сейфа", true, -50f);
        Item(4, "ExitKey", "Ключ от выхода", true, -25f);
        Item(5, "Crowbar", "Лом", true, 0f);
        Item(6, "Book", "Книга", false, 25f);
        Item(7, "Candle", "Свеча", false, 50f);
        Item(8, "Apple", "Яблоко", false, 75f);
        // Both prizes start inactive; the lever and the piano activate them, and until then
        // Program cannot target them.
        Item(9, "LeverPrize", "Награда за рычаг", false, 100f).SetActive(false);
        Item(10, "PianoPrize", "Награда за пианино", false, 125f).SetActive(false);

        // Объекты: верхний ряд
        Door door = Thing("Door", 25f, 0f).AddComponent<Door>();
        door.requiredKeyID = 1;

        GameObject casket = Thing("Casket", 45f, 0f);
        Chest chest = casket.AddComponent<Chest>();
        chest.requiredKeyID = 2;
        chest.lid = Part("CasketLid", casket);

        GameObject trapdoorObject = Thing("Trapdoor", 65f, 0f);
        Trapdoor trapdoor = trapdoorObject.AddComponent<Trapdoor>();
        trapdoor.requiredKeyID = 5;
        trapdoor.hatch = Part("TrapdoorHatch", trapdoorObject);

        GameObject drawer = Thing("Drawer", 85f, 0f);
        // 265 is the drawer's yaw of 85 plus 180, so its forward vector (sin 265, 0, cos 265) ≈
        // (-1.0, 0, -0.09) points back at the centre, and Drawer slides it that way.
        drawer.transform.localRotation = Quaternion.Euler(0f, 265f, 0f); // выдвигается к игроку
        drawer.AddComponent<Drawer>();

        Note note = Thing("Note", 105f, 0f).AddComponent<Note>();
        // The ordinal words in this text, counted from one, correspond to the zero-based
        // correctSequence 2, 0, 3, 1 set in Piano; change both together.
        note.noteText = "Мелодия открывает путь: третья, первая, четвёртая, вторая.";

        GameObject shelf = Thing("BookShelf", 125f, 0f);
        BookShelf bookShelf = shelf.AddComponent<BookShelf>();
        bookShelf.bookItemID = 6;
        bookShelf.bookOnShelf = Part("ShelfBook", shelf).gameObject;
        // Hidden until BookShelf accepts the book.
        bookShelf.bookOnShelf.SetActive(false);

        GameObject safeObject = Thing("Safe", 145f, 0f);
        Safe safe = safeObject.AddComponent<Safe>();
        safe.requiredKeyID = 3;
        safe.safeDoor = Part("SafeDoor", safeObject);

        DoorNextLevel exitDoor = Thing("ExitDoor", 165f, 0f).AddComponent<DoorNextLevel>();
        exitDoor.requiredKeyID = 4;

        Thing("Statue", -25f, 0f).AddComponent<RotatableObject>();

        TriggerItemSpawner lever = Thing("Lever", -45f, 0f).AddComponent<TriggerItemSpawner>();
        lever.itemToSpawn = Find("LeverPrize");

        Ghost ghost = Thing("Ghost", -65f, 0f).AddComponent<Ghost>();
        ghost.fearedItemID = 7;

        // Piano needs PianoPrize from the items above, and both settings panels find the Canvas
        // that was made first.
        Piano();
        SoundSettings();
        ScreenSettings();
        new GameObject("PauseManager").AddComponent<PauseManager>();
    }

    /// <summary>
    /// A linear search by name in Engine.Objects order. The first match wins and null means none,
    /// so names used with Find, such as Canvas or PianoPrize, must be unique.
    /// </summary>
    public static GameObject Find(string name)
    {
        foreach (GameObject go in Engine.Objects)
        {
            if (go.name == name)
            {
                return go;
            }
        }
        return null;
    }

    private static void Canvas(out TextMeshProUGUI interactionText, out TextMeshProUGUI notificationText, out GameObject inventoryPanel)
    {
        GameObject canvas = new GameObject("Canvas");
        interactionText = Ui<TextMeshProUGUI>("InteractionText", canvas);
        notificationText = Ui<TextMeshProUGUI>("NotificationText", canvas);
        inventoryPanel = Ui<Image>("InventoryPanel", canvas).gameObject;
    }

    // Коробка с рендерером и коллайдером; yaw — направление от игрока, drop — насколько ниже глаз
    private static GameObject Thing(string name, float yaw, float drop, float size = 0.4f)
    {
        GameObject go = new GameObject(name);
        double angle = yaw * Math.PI / 180.0;
        // Yaw is measured from +Z towards +X. For example, yaw 90 and drop 0 give (2.2, 1.6, 0),
        // and an item's drop of 1 puts it at height 0.6.
        go.transform.localPosition = new Vector3((float)Math.Sin(angle) * Reach, EyeHeight - drop, (float)Math.Cos(angle) * Reach);
        go.transform.localScale = Vector3.one * size;
        // The colour is set here, before the caller adds an Interactable, which caches it in Awake
        // for Unhighlight.
        go.AddComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f);
        go.AddComponent<BoxCollider>();
        return go;
    }

    private static GameObject Item(int id, string name, string itemName, bool isKey, float yaw)
    {
        GameObject go = Thing(name, yaw, 1f, 0.3f);
        Item item = go.AddComponent<Item>();
        item.itemID = id;
        item.itemName = itemName;
        item.isKey = isKey;
        item.itemIcon = new Sprite { name = name + "Icon" };
        // Each item gets a hidden model child and a sprite named after it, such as DoorKeyIcon.
        item.itemModel = Part(name + "Model", go).gameObject;
        item.itemModel.SetActive(false);
        return go;
    }

    // Часть объекта без коллайдера: крышка, дверца, модель
    private static Transform Part(string name, GameObject owner)
    {
        GameObject part = new GameObject(name);
        part.transform.SetParent(owner.transform);
        part.AddComponent<Renderer>();
        return part.transform;
    }

    /// <summary>
    /// Creates a named child of parent that carries a new T, and returns that component.
    /// </summary>
    private static T Ui<T>(string name, GameObject parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    // Пианино прямо перед игроком, клавиши под его корпусом, ближе к игроку
    private static void Piano()
    {
        GameObject pianoObject = Thing("Piano", 0f, 0f);
        pianoObject.transform.localScale = new Vector3(0.8f, 0.4f, 0.4f);
        PianoPuzzle piano = pianoObject.AddComponent<PianoPuzzle>();
        for (int i = 0; i < 4; i++)
        {
            GameObject key = new GameObject("PianoKey" + i);
            key.transform.SetParent(pianoObject.transform);
            // Keys are spaced 0.25 apart in the piano's local space, at x = -0.375, -0.125, 0.125
            // and 0.375, and noteIndex rises with x.
            key.transform.localPosition = new Vector3(-0.375f + i * 0.25f, -0.75f, -0.5f);
            key.transform.localScale = new Vector3(0.2f, 0.5f, 0.5f);
            key.AddComponent<Renderer>().material.color = Color.white;
            piano.pianoKeys.Add(new PianoKey { keyObject = key, noteIndex = i, noteSound = Clip("Note" + i, 0.5f) });
        }
        piano.correctSequence = new List<int> { 2, 0, 3, 1 };
        piano.successMelody = Clip("SuccessMelody", 1f);
        piano.itemToSpawn = Find("PianoPrize");
    }

    private static void SoundSettings()
    {
        GameObject soundObject = new GameObject("SoundManager");
        SoundManager sound = soundObject.AddComponent<SoundManager>();
        GameObject canvas = Find("Canvas");
        // Set writes SoundManager's private fields by name; the two tracks last 120 and 90
        // seconds.
        Set(sound, "backgroundMusicTracks", new List<AudioClip> { Clip("Track1", 120f), Clip("Track2", 90f) });
        Set(sound, "musicBGSlider", Ui<Slider>("MusicSlider", canvas));
        Set(sound, "musicButton", Button("MusicButton", canvas));
        Set(sound, "effectSlider", Ui<Slider>("EffectsSlider", canvas));
        Set(sound, "soundButton", Button("SoundButton", canvas));
        foreach (string icon in new[] { "musicOnIcon", "musicOffIcon", "soundOnIcon", "soundOffIcon" })
        {
            // Adding a char to a string concatenates, so musicOnIcon becomes the sprite name
            // MusicOnIcon.
            Set(sound, icon, new Sprite { name = char.ToUpper(icon[0]) + icon.Substring(1) });
        }
        Button("NextTrackButton", canvas).onClick.AddListener(sound.PlayNextTrack);
    }

    private static void ScreenSettings()
    {
        // Nine modes, with 1920 x 1080 listed twice, at 60 Hz and 144 Hz.
        Engine.SetMonitor(new[]
        {
            Mode(1024, 768, 60), Mode(1280, 720, 60), Mode(1280, 1024, 60), Mode(1366, 768, 60), Mode(1600, 900, 60),
            Mode(1920, 1080, 60), Mode(1920, 1080, 144), Mode(1920, 1200, 60), Mode(2560, 1440, 60)
        }, 1920, 1080, true);
        Engine.SetQualityLevels(new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }, 3);

        GameObject canvas = Find("Canvas");
        ScreenSettingsManager screen = new GameObject("ScreenSettings").AddComponent<ScreenSettingsManager>();
        Set(screen, "fullscreenToggle", Ui<Toggle>("FullscreenToggle", canvas));
        Set(screen, "resolutionDropdownTMPro", Ui<TMP_Dropdown>("ResolutionDropdown", canvas));
        Set(screen, "qualityDropdownTMPro", Ui<TMP_Dropdown>("QualityDropdown", canvas));
        Button("ResetButton", canvas).onClick.AddListener(screen.ResetToDefaults);
        Button("ResetAllButton", canvas).onClick.AddListener(screen.ResetAllToDefaults);
        Button("FullscreenButton", canvas).onClick.AddListener(screen.ToggleFullscreen);
    }

    private static Button Button(string name, GameObject parent)
    {
        return Ui<Image>(name, parent).gameObject.AddComponent<Button>();
    }

    private static Resolution Mode(int width, int height, int refreshRate)
    {
        return new Resolution { width = width, height = height, refreshRate = refreshRate };
    }

    private static AudioClip Clip(string name, float seconds)
    {
        // Length is in samples per channel: 0.5 s at 44100 Hz is 22050 samples, with two channels
        // and no streaming.
        return AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
    }

    // Поле [SerializeField], как его заполнил бы инспектор
    private static void Set(object target, string field, object value)
    {
        // Finds only non-public instance fields, and not private fields of base classes. A
        // misspelt name makes GetField return null, and SetValue then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
