/*
 * Reads commands from standard input one per line and turns each into a camera turn, key press,
 * click, hover message or UI change on the room built by Room, advancing the game through
 * Engine.Frame in steps of FrameTime. Start must run before Run, because Run and Look use the
 * player that Start finds. After each command, Run compares the player's prompt and notification
 * texts with what it printed last and prints only the changes.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Хост вместо движка: строит комнату, гоняет кадры и передаёт игре клавиши, клики и элементы UI.
// Команды читаются со стандартного ввода, по одной в строке (список — в README).
public static class Program
{
    private const float FrameTime = 1f / 60f;

    private static PlayerInteraction player;
    /// <summary>
    /// The object that last got OnMouseEnter, so that the next hover can send it OnMouseExit first.
    /// </summary>
    private static GameObject hovered;
    /// <summary>
    /// The last printed prompt and notification texts, with "(hidden)" standing for a disabled
    /// text; Report compares against these.
    /// </summary>
    private static string shownPrompt;
    private static string shownNotification;

    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
        // Unity записывает PlayerPrefs и при выходе из игры
        PlayerPrefs.Save();
    }

    // Запуск игры: пустая сцена, комната, первый кадр
    public static void Start()
    {
        Engine.Reset();
        Room.Build();
        player = Room.Find("Player").GetComponent<PlayerInteraction>();
        hovered = null;
        shownPrompt = shownNotification = "(hidden)";
        Look(null);
    }

    public static void Run(string line)
    {
        // Splits off the command word and keeps the rest whole. For example, "ui MusicSlider 0.5"
        // gives the command ui and the argument "MusicSlider 0.5". A blank line gives no words and
        // falls through to the help text.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words.Length > 0 ? words[0] : "")
        {
            case "look":
                // A missing or inactive name also gives null, so the camera then looks straight
                // up, as it does with away.
                Look(argument == "away" ? null : Active(argument));
                break;
            case "press":
                KeyCode key;
                // Enum.TryParse accepts KeyCode names such as E or Escape, and also numbers; on
                // failure Run returns before reporting.
                if (!Enum.TryParse(argument, out key))
                {
                    Console.WriteLine("no key " + argument);
                    return;
                }
                Engine.PressKey(key);
                Engine.Frame(FrameTime);
                break;
            case "click":
                Engine.PressMouseButton(0);
                Engine.Frame(FrameTime);
                break;
            case "hover":
                GameObject target = Active(argument);
                if (hovered != null)
                {
                    hovered.SendMessage("OnMouseExit");
                }
                hovered = target;
                if (hovered != null)
                {
                    hovered.SendMessage("OnMouseEnter");
                }
                break;
            case "wait":
                float seconds = float.Parse(argument, CultureInfo.InvariantCulture);
                // The half-frame margin absorbs float drift: wait 1 runs exactly 60 frames,
                // because t stops at 60/60, which is not below 0.9917. A non-numeric argument
                // throws from float.Parse.
                for (float t = 0f; t < seconds - FrameTime / 2; t += FrameTime)
                {
                    Engine.Frame(FrameTime);
                }
                break;
            case "ui":
                string[] parts = argument.Split(' ');
                UseControl(Active(parts[0]), parts.Length > 1 ? parts[1] : "");
                break;
            case "show":
                Show(argument == "" ? null : Room.Find(argument), argument);
                break;
            default:
                Console.WriteLine("commands: look NAME|away, press KEY, click, hover NAME, wait SECONDS, ui NAME VALUE, show [NAME]");
                break;
        }
        // Reports run after every command, unknown ones included, but not after an unknown key.
        Report("prompt", player.interactionText, ref shownPrompt);
        Report("notification", player.notificationText, ref shownNotification);
    }

    // Камера игрока поворачивается к объекту (или вверх, в пустоту) и проходит кадр
    private static void Look(GameObject target)
    {
        Transform camera = player.GetComponentInChildren<Camera>().transform;
        // No target gives the direction (0, 1, 0): yaw is atan2(0, 0) = 0 and pitch is -90,
        // straight up.
        Vector3 direction = target == null ? new Vector3(0f, 1f, 0f) : target.transform.position - camera.position;
        float yaw = (float)(Math.Atan2(direction.x, direction.z) * 180.0 / Math.PI);
        // Yaw is measured from +Z towards +X, as Room places things, and pitch is negated because
        // a positive X angle tilts the view down. For the Book (yaw 25, one unit below the eye)
        // this gives yaw 25 and pitch about 24.
        float pitch = (float)(-Math.Atan2(direction.y, Math.Sqrt(direction.x * direction.x + direction.z * direction.z)) * 180.0 / Math.PI);
        camera.localRotation = Quaternion.Euler(pitch, yaw, 0f);
        Engine.Frame(FrameTime);
    }

    private static GameObject Active(string name)
    {
        GameObject go = Room.Find(name);
        // Inactive objects, such as the prizes before they spawn, count as not in view.
        if (go == null || !go.activeInHierarchy)
        {
            Console.WriteLine(name + " is not in view");
            return null;
        }
        return go;
    }

    private static void UseControl(GameObject control, string value)
    {
        if (control == null)
        {
            return;
        }
        // The checks run in this order, so an object with several of these controls is used as the
        // first one found. A button acts only for the value click, and a bad number or bool throws
        // from Parse.
        if (control.GetComponent<Slider>() != null)
        {
            control.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
        }
        else if (control.GetComponent<Toggle>() != null)
        {
            control.GetComponent<Toggle>().isOn = bool.Parse(value);
        }
        else if (control.GetComponent<TMP_Dropdown>() != null)
        {
            control.GetComponent<TMP_Dropdown>().value = int.Parse(value);
        }
        else if (control.GetComponent<Button>() != null && value == "click")
        {
            control.GetComponent<Button>().onClick.Invoke();
        }
        else
        {
            Console.WriteLine("cannot use " + control.name + " with '" + value + "'");
        }
    }

    private static void Report(string label, TextMeshProUGUI text, ref string shown)
    {
        string now = text.enabled ? text.text : "(hidden)";
        if (now != shown)
        {
            Console.WriteLine(label + ": " + now);
            shown = now;
        }
    }

    // Поля компонентов, открытые и закрытые, как инспектор Unity в режиме отладки
    private static void Show(GameObject go, string name)
    {
        // A name that is not found prints "no NAME"; no name at all prints the screen, quality,
        // cursor, time-scale and scene state instead.
        if (go == null && name != "")
        {
            Console.WriteLine("no " + name);
            return;
        }
        if (go == null)
        {
            Console.WriteLine($"screen: {Screen.width} x {Screen.height}, fullscreen {Screen.fullScreen}");
            Console.WriteLine($"quality: {QualitySettings.GetQualityLevel()} ({QualitySettings.names[QualitySettings.GetQualityLevel()]})");
            Console.WriteLine($"cursor: {Cursor.lockState}, visible {Cursor.visible}");
            Console.WriteLine("time scale: " + Format(Time.timeScale));
            Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            return;
        }
        Console.WriteLine($"{go.name} (active {go.activeSelf})");
        foreach (Component component in go.GetComponents<Component>())
        {
            // Walks from the runtime type up to, but not including, Component, taking the fields
            // declared at each level. Fields inherited from Interactable therefore print too, all
            // under the runtime type's name.
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Auto-property backing fields are named like <value>k__BackingField; only the
                    // text between < and > is kept.
                    string fieldName = field.Name.StartsWith("<") ? field.Name.Substring(1, field.Name.IndexOf('>') - 1) : field.Name;
                    Console.WriteLine($"{component.GetType().Name}.{fieldName} = {Format(field.GetValue(component))}");
                }
            }
        }
    }

    private static string Format(object value)
    {
        if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
        {
            return "null";
        }
        // Strings must be handled before IEnumerable, which string also implements; otherwise
        // "abc" would print as [a, b, c].
        if (value is string || value is UnityEngine.Object)
        {
            return value is string ? "\"" + value + "\"" : value.ToString();
        }
        if (value is Delegate)
        {
            return "[" + string.Join(", ", ((Delegate)value).GetInvocationList().Select(d => d.Method.DeclaringType.Name + "." + d.Method.Name)) + "]";
        }
        if (value is IEnumerable)
        {
            return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";
        }
        // Classes marked [Serializable], such as ItemData, print their public fields as {name:
        // value}, with each value passed through Format again.
        if (value.GetType().IsClass && Attribute.IsDefined(value.GetType(), typeof(SerializableAttribute)))
        {
            return "{" + string.Join(", ", value.GetType().GetFields().Select(f => f.Name + ": " + Format(f.GetValue(value)))) + "}";
        }
        return value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value.ToString();
    }
}
