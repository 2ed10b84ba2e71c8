/*
 * Static helpers for the game: cloning a server packet into the packet type registered for a
 * command, sorting and shuffling arrays, lenient integer parsing, random picks, attaching
 * EventTrigger callbacks to UI components, formatting times, platform checks and string chunking.
 * CloneServerMessage goes through WrapSerializer's Json.NET round trip and reports lookup failures
 * through trace. trace logs to the Unity console and also appends to the shared traceTexts string.
 * Most methods return new values and leave their input alone; Shuffle, setButtonAlpha and the
 * addEventListener overloads change what they are given.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using SimpleLongJSON;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using FullSerializer;
using Newtonsoft.Json;
using FireSocket;
using FireSocket.Packets;

public static class Utils
{
    /// <summary>
    /// Deep-copies source by writing it to JSON and reading it back as the type
    /// Commands.OpCodeToPacketType maps cmdName to, so the result can be a different class than T,
    /// filled by matching JSON names. A null source gives default(T). An unknown cmdName is logged
    /// and the same source object is returned, not a copy.
    /// </summary>
    public static object CloneServerMessage<T>(this T source, string cmdName)
    {
        if (ReferenceEquals(source, null))
            return default(T);

        var serialized = WrapSerializer.Serialize(typeof(T), source);

        if (!Commands.OpCodeToPacketType.ContainsKey(cmdName))
        {
            Utils.trace("[ERROR] CMD NOT FOUND #2: " + cmdName);
            return source;
        }

        var type = Commands.OpCodeToPacketType[cmdName];
        // isCloning selects WrapSerializer's replace-on-create settings for the copy.
        return WrapSerializer.DeserializeObject(serialized, type, true);
    }

    /// <summary>
    /// Needs an Image on the button's GameObject; red, green and blue are kept and only alpha
    /// changes.
    /// </summary>
    public static void setButtonAlpha(Button btn, float alpha)
    {
        Color oldColors = btn.GetComponent<Image>().color;
        btn.GetComponent<Image>().color = new Color(oldColors.r, oldColors.g, oldColors.b, alpha);
    }

    /// <summary>
    /// Sorts a copy, ordered only by the integer after the first four characters: with equal
    /// prefixes "abcd2" comes before "abcd12", the reverse of plain string order.
    /// </summary>
    public static string[] sortLandsArray(string[] input)
    {
        string[] output = new string[input.Length];

        for (int i = 0; i < input.Length; i++)
            output[i] = input[i];

        Array.Sort(output, (a, b) =>
        {
            // int.Parse throws when an element has four characters or fewer or its tail is not a
            // whole number, and that exception escapes Array.Sort.
            int n1 = int.Parse(a.Substring(4));
            int n2 = int.Parse(b.Substring(4));

            return n1 - n2;
        });

        return output;
    }

    /// <summary>
    /// Sorts a copy largest first by swapping the comparison's operands.
    /// </summary>
    public static int[] sortDescendingIntArray(int[] input)
    {
        int[] output = new int[input.Length];

        for (int i = 0; i < input.Length; i++)
            output[i] = input[i];

        Array.Sort(output, (a, b) =>
        {
            return b - a;
        });

        return output;
    }

    /// <summary>
    /// In-place Fisher–Yates: n-- hands the old count to Next and leaves n as the last unshuffled
    /// index; with 3 items the first pass swaps index 2 with 0, 1 or 2, the next swaps index 1 with
    /// 0 or 1.
    /// </summary>
    public static void Shuffle<T>(this System.Random rng, T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            int k = rng.Next(n--);
            T temp = array[n];
            array[n] = array[k];
            array[k] = temp;
        }
    }
    /// <summary>
    /// Empty or null text, non-numeric text such as "12.5" and values beyond the int range all give
    /// 0 instead of throwing.
    /// </summary>
    public static int parseInt(string text)
    {
        if (text == String.Empty)
            return 0;

        try
        {
            return Convert.ToInt32(text);
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// Convert.ToInt32 returns an int unchanged, so this returns value.
    /// </summary>
    public static int parseInt(int value)
    {
        try
        {
            return Convert.ToInt32(value);
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// true gives 1, false gives 0.
    /// </summary>
    public static int parseInt(bool value)
    {
        try
        {
            return Convert.ToInt32(value);
        }
        catch (Exception)
        {
            return 0;
        }
    }
    /// <summary>
    /// max is raised by one because Next excludes its upper bound, so randRange(1, 6) returns 1
    /// through 6.
    /// </summary>
    public static int randRange(int min, int max)
    {
        return System.Random.Shared.Next(min, max + 1);
    }

    /// <summary>
    /// Sorts by a random key per element and takes the first len; the query is deferred, so every
    /// enumeration reshuffles, and a len above the count returns all items.
    /// </summary>
    public static IEnumerable<T> getNRandomObjectsFromArray<T>(IEnumerable<T> list, int len)
    {
        System.Random rnd = System.Random.Shared;
        return list.OrderBy(x => rnd.Next()).Take(len);
    }

    /// <summary>
    /// Returns a new array rotated left by one, [a, b, c] becoming [b, c, a]; arr needs at least
    /// one element for the wrap-around write.
    /// </summary>
    public static T[] shift<T>(T[] arr)
    {
        T[] newArr = new T[arr.Length];
        for (int i = 0; i < arr.Length - 1; i++)
        {
            newArr[i] = arr[i + 1];
        }
        newArr[newArr.Length - 1] = arr[0];

        return newArr;
    }

    /// <summary>
    /// Each call adds another entry, so registering twice fires listener twice per event; the
    /// lambda hands listener the component, not the event data. With no EventTrigger on the
    /// GameObject an error is logged and nothing is attached.
    /// </summary>
    public static void addEventListener(this UnityEngine.UI.Button btn, Action<UnityEngine.UI.Button> listener, EventTriggerType eventType = EventTriggerType.PointerDown)
    {
        var trigger = btn.GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> callback = new UnityEngine.Events.UnityAction<BaseEventData>((eventData) => {
            listener(btn);
        });
        entry.callback.AddListener(callback);
        if (trigger == null)
        {
            Debug.LogError("Please add EventTrigger to the Button component");
            return;
        }
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// Same wiring, passing the Text to listener.
    /// </summary>
    public static void addEventListener(this UnityEngine.UI.Text btn, Action<UnityEngine.UI.Text> listener, EventTriggerType eventType = EventTriggerType.PointerDown)
    {
        var trigger = btn.GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> callback = new UnityEngine.Events.UnityAction<BaseEventData>((eventData) => {
            listener(btn);
        });
        entry.callback.AddListener(callback);
        if (trigger == null)
        {
            Debug.LogError("Please add EventTrigger to the Button component");
            return;
        }
        trigger.triggers.Add(entry);
    }

    public static void addEventListener(this UnityEngine.UI.Image btn, Action<UnityEngine.UI.Image> listener, EventTriggerType eventType = EventTriggerType.PointerDown)
    {
        var trigger = btn.GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> callback = new UnityEngine.Events.UnityAction<BaseEventData>((eventData) => {
            listener(btn);
        });
        entry.callback.AddListener(callback);
        if (trigger == null)
        {
            Debug.LogError("Please add EventTrigger to the Image component");
            return;
        }
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// Also captures data, so one handler can tell several images apart by the string bound at
    /// registration.
    /// </summary>
    public static void addEventListener(this UnityEngine.UI.Image btn, Action<UnityEngine.UI.Image, string> listener, string data, EventTriggerType eventType = EventTriggerType.PointerDown)
    {
        var trigger = btn.GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> callback = new UnityEngine.Events.UnityAction<BaseEventData>((eventData) => {
            listener(btn, data);
        });
        entry.callback.AddListener(callback);
        if (trigger == null)
        {
            Debug.LogError("Please add EventTrigger to the Image component");
            return;
        }
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// GetComponent does not search children, so the EventTrigger must be on the Canvas's own
    /// GameObject.
    /// </summary>
    public static void addEventListener(this UnityEngine.Canvas btn, Action<UnityEngine.Canvas> listener, EventTriggerType eventType = EventTriggerType.PointerDown)
    {
        var trigger = btn.GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> callback = new UnityEngine.Events.UnityAction<BaseEventData>((eventData) => {
            listener(btn);
        });
        entry.callback.AddListener(callback);
        if (trigger == null)
        {
            Debug.LogError("Please add EventTrigger to the Canvas component");
            return;
        }
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// Timestamped record of every trace call, one line each, only appended to here.
    /// </summary>
    public static string traceTexts = string.Empty;

    /// <summary>
    /// Keeps maxLength - 1 characters plus three dots, two longer than maxLength: ("abcdef", 4)
    /// gives "abc...".
    /// </summary>
    public static string truncateText(string input, int maxLength)
    {
        if (input.Length <= maxLength)
            return input;

        return input.Substring(0, maxLength - 1) + "...";
    }

    /// <summary>
    /// Texts holding [ERROR] or [WARNING] are logged as warnings, the rest as plain logs.
    /// </summary>
    public static void trace(string text)
    {
        if (text.IndexOf("[ERROR]") > -1 || text.IndexOf("[WARNING]") > -1)
            Debug.LogWarning(text);
        else
            Debug.Log(text);

        string timestamp = "[NOW " + DateTime.Now.ToString("HH:mm:ss") + "] ";
        traceTexts += timestamp + text + "\n";
    }

    /// <summary>
    /// Searches parent and all descendants, inactive ones included, and returns the first name
    /// match, or makes it under parent, as the scene would have held it.
    /// </summary>
    public static GameObject FindInactiveGameObject(this GameObject parent, string name)
    {
        // true includes inactive objects; the result also holds parent itself, so parent matches
        // its own name.
        Transform[] trs = parent.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in trs)
        {
            if (t.name == name)
            {
                return t.gameObject;
            }
        }
        // Reached only when no object's name equals name exactly, such as a slash-separated path,
        // which Transform.Find resolves from parent.
        return parent.transform.Find(name).gameObject;
    }

    public static string getTimeStampString()
    {
        return DateTime.Now.ToString("HH:mm");
    }

    /// <summary>
    /// Minutes are neither capped nor padded, seconds are padded: 125 gives "2:05", 3725 gives
    /// "62:05".
    /// </summary>
    public static string secondsToMinutes(int remainingSecs)
    {
        var mins = (int)Math.Floor((double)remainingSecs / 60);
        var secs = remainingSecs - (mins * 60);

        string secString = secs.ToString().Length <= 1 ? "0" + secs : secs.ToString();

        return mins + ":" + secString;
    }

    public static string secondsToHoursAndMinutes(int remainingSecs)
    {
        // Hours is the 0–23 part of the span, so days and seconds drop out: 3725 gives "01:02",
        // 90061 gives "01:01".
        var span = System.TimeSpan.FromSeconds(remainingSecs);
        return string.Format("{0:D2}:{1:D2}", span.Hours, span.Minutes);
    }

    /// <summary>
    /// Any other Config.OS value gives an empty string.
    /// </summary>
    public static string getStoreURL()
    {
        if (Config.OS == "android") return Config.GOOGLE_PLAY_URL_WEB; else if (Config.OS == "apple") return Config.APPLE_STORE_URL_WEB; else if (Config.OS == "windows") return Config.WINDOWS_STORE_URL_WEB;

        return string.Empty;
    }

    /// <summary>
    /// A Config.OS of steam counts as desktop on any runtime; otherwise only the listed players and
    /// the Windows editor do.
    /// </summary>
    public static bool isDesktop()
    {
        var platform = Application.platform;

        if (Config.OS == "steam")
            return true;

        return platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WebGLPlayer ||
            Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WindowsEditor;
    }

    /// <summary>
    /// Unparsable entries become 0 through the lenient parseInt.
    /// </summary>
    public static int[] toIntArray(string[] input)
    {
        var converted = new int[input.Length];

        for (int i = 0; i < input.Length; i++)
        {
            converted[i] = parseInt(input[i]);
        }

        return converted;
    }

    /// <summary>
    /// Lazily yields maxLength-sized chunks, the last holding the rest: ("abcdefg", 3) gives abc,
    /// def, g; ("abcdef", 3) ends on def with no empty tail; an empty string yields one empty
    /// chunk.
    /// </summary>
    public static IEnumerable<string> SplitByLength(this string str, int maxLength)
    {
        int index = 0;
        while (true)
        {
            if (index + maxLength >= str.Length)
            {
                yield return str.Substring(index);
                yield break;
            }

            yield return str.Substring(index, maxLength);
            index += maxLength;
        }
    }

    /// <summary>
    /// Reverses char by char, that is by UTF-16 code unit.
    /// </summary>
    public static string Reverse(string s)
    {
        char[] charArray = s.ToCharArray();
        Array.Reverse(charArray);
        return new string(charArray);
    }

    /// <summary>
    /// Mathf.Round sends halves to the even number, so 47 gives 50 but 25 gives 20 and 35 gives 40.
    /// </summary>
    public static int RoundOff(float value, float to = 10f)
    {
        return ((int)Mathf.Round(value / to) * (int)to);
    }
}
