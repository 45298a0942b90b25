/*
 * Runs the game from text commands. Boot restores each recorded static field to its recorded
 * value, resets Engine and loads the first scene. Execute then splits each line into a command
 * word and one argument and sends it to Wait, Call, Tap, Swipe, Key, Quit or Show. Each simulated
 * action ends with Engine.Frame. Call, Tap and Show locate objects through Components and Find,
 * which both walk Engine.RootObjects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Text;
using ElbeLor.Pelnoro.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Unity player's part: starts the game from LogoScene as a fresh process would, runs frames,
/// and carries out the commands a user (or a test) gives.
/// </summary>
public static class Player
{
    /// <summary>
    /// Only Quit sets this and only Boot clears it; Program's read loop stops once it is true.
    /// </summary>
    public static bool Quitted { get; private set; }

    /// <summary>
    /// Recorded on the first Boot only, and reused unchanged by every later Boot.
    /// </summary>
    private static List<KeyValuePair<FieldInfo, object>> initialStatics;

    /// <summary>
    /// A fresh start: every static of the game and the stand-ins back to its initial value, then
    /// the first scene is built. The save folder comes from GAME_SAVE_DIR.
    /// </summary>
    public static void Boot()
    {
        if (initialStatics == null) initialStatics = RecordStatics();
        // Fresh runs again on restore so each boot gets its own copy of arrays and collections;
        // without it a second boot would mutate the recorded copy itself.
        foreach (var s in initialStatics) s.Key.SetValue(null, Fresh(s.Value));
        Engine.Reset();
        Quitted = false;
        Scenes.Register();
        Engine.LoadFirstScene();
    }

    /// <summary>The statics' values as their type initializers leave them, before any game code runs.</summary>
    private static List<KeyValuePair<FieldInfo, object>> RecordStatics()
    {
        var list = new List<KeyValuePair<FieldInfo, object>>();
        foreach (Assembly a in new[] { typeof(InitGame).Assembly, typeof(GameObject).Assembly })
            foreach (Type t in a.GetTypes())
            {
                // Skips open generic types, types whose name starts with "<", and Engine, whose
                // statics are neither recorded nor overwritten here.
                if (t.IsGenericTypeDefinition || t.Name.StartsWith("<") || t == typeof(Engine)) continue;
                // Forces the type initializer to run first, so the values read are the
                // initializer's results rather than field defaults.
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                // DeclaredOnly keeps each field to the one type that declares it; const and
                // readonly fields are left out because they cannot be assigned.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) list.Add(new KeyValuePair<FieldInfo, object>(f, Fresh(f.GetValue(null))));
            }
        return list;
    }

    /// <summary>A copy of an initial value that later runs cannot change.</summary>
    private static object Fresh(object v)
    {
        // Immutable and value-type values need no copy and are returned as they are.
        if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return v;
        // Clone is shallow: reference elements of the array stay shared.
        if (v is Array a) return a.Clone();
        // Copies through the type's constructor that takes a collection, as
        // List<T>(IEnumerable<T>) does; a type without such a constructor makes Activator throw.
        if (v is ICollection) return Activator.CreateInstance(v.GetType(), v);
        // Any other object is returned as the same reference, so changes made to it carry over
        // into the next boot.
        return v;
    }

    public static void Execute(string line)
    {
        // At most two parts, so the argument may hold spaces: "call ShopDlg.BtnBuyClicked 0" gives
        // arg "ShopDlg.BtnBuyClicked 0".
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with '#' are ignored.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        string arg = words.Length > 1 ? words[1].Trim() : null;
        switch (words[0])
        {
            // Invariant culture makes "0.5" parse the same way under any locale; a missing
            // argument throws to the caller.
            case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "call": Console.WriteLine(Call(arg)); break;
            case "tap": Console.WriteLine(Tap(arg)); break;
            case "swipe": Swipe(arg); break;
            // Enum.Parse is case-sensitive here, so the key must be given as in KeyCode, e.g.
            // "Escape".
            case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), arg)); break;
            case "pause": Engine.Broadcast("OnApplicationPause", true); Console.WriteLine("paused"); break;
            case "resume": Engine.Broadcast("OnApplicationPause", false); Console.WriteLine("resumed"); break;
            case "quit": Quit(); break;
            case "show": Console.Write(Show(arg)); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    public static void Wait(float seconds)
    {
        Engine.Run(seconds);
        // Quitting requested by game code during the frames is turned into Quit, so the command
        // loop ends.
        if (Application.isQuitting) Quit();
    }

    /// <summary>
    /// What a button wired in the editor does: calls a public method of the active instance of a
    /// component, e.g. "MainSceneUIManager.BtnShopClicked" or "ShopDlg.BtnBuyClicked 0".
    /// </summary>
    public static string Call(string command)
    {
        string[] parts = command.Split(new[] { ' ' }, 2);
        int dot = parts[0].LastIndexOf('.');
        // "ShopDlg.BtnBuyClicked" splits at the last dot into "ShopDlg" and "BtnBuyClicked"; with
        // no dot, Substring throws.
        string typeName = parts[0].Substring(0, dot), method = parts[0].Substring(dot + 1);
        // Matches on the short type name and takes the first component, in root order, whose
        // object is active in the hierarchy.
        Component target = Components().FirstOrDefault(c => c.GetType().Name == typeName && c.gameObject.activeInHierarchy);
        if (target == null) return "no active " + typeName;
        // The overload is picked by parameter count: one when an argument follows, otherwise none;
        // First throws if nothing matches.
        MethodInfo m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .First(x => x.Name == method && x.GetParameters().Length == (parts.Length > 1 ? 1 : 0));
        // The text argument is converted to the parameter's type, e.g. "0" to int 0.
        object[] args = parts.Length > 1 ? new[] { Convert.ChangeType(parts[1], m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) } : null;
        object result = m.Invoke(target, args);
        Engine.Frame();
        // Void methods return null, so only a real result adds " -> value".
        return typeName + "." + method + (result != null ? " -> " + result : string.Empty);
    }

    /// <summary>Clicks the Button, or flips the Toggle, at a hierarchy path (names may leave out "(Clone)").</summary>
    public static string Tap(string path)
    {
        GameObject go = Find(path);
        if (go == null) return "nothing at " + path;
        Toggle toggle = go.GetComponents<Toggle>().FirstOrDefault();
        Button button = go.GetComponents<Button>().FirstOrDefault();
        Graphic target = go.GetComponents<Graphic>().FirstOrDefault();
        // A first Graphic with raycastTarget off refuses the tap; an object with no Graphic passes
        // this check.
        if (target != null && !target.raycastTarget) return path + " does not take clicks";
        // A Toggle takes precedence over a Button, and it is flipped through isOn rather than
        // clicked.
        if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn;
        else if (button != null && button.interactable) button.onClick.Invoke();
        else return path + " is not a live button";
        Engine.Frame();
        return "tapped " + path;
    }

    /// <summary>Presses on the wheel's first letter of the word, moves over each next one, releases.</summary>
    public static void Swipe(string word)
    {
        // Each wheel tile is used at most once, so "BOOK" needs two O tiles on the wheel.
        var used = new List<Transform>();
        foreach (char c in word.ToUpperInvariant())
        {
            // Candidates are the direct children of Pan's CenterPoint whose name is the upper-case
            // letter.
            Transform letter = Pan.Instance.transform.Find("CenterPoint").Cast<Transform>()
                .FirstOrDefault(l => l.name == c.ToString() && !used.Contains(l));
            if (letter == null) throw new ArgumentException("no letter " + c + " on the wheel");
            used.Add(letter);
            // Holds the pointer down over each letter's screen position for one frame per letter.
            Input.SetPointer(Camera.main.WorldToScreenPoint(letter.position), true);
            Engine.Frame();
        }
        // Releases at the current mouse position, ending the swipe.
        Input.SetPointer(Input.mousePosition, false);
        Engine.Frame();
    }

    public static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Engine.Frame();
        if (Application.isQuitting) Quit();
    }

    public static void Quit()
    {
        // Guards against a second OnApplicationQuit broadcast after the first quit.
        if (Quitted) return;
        Engine.Broadcast("OnApplicationQuit");
        Quitted = true;
        Console.WriteLine("quit");
    }

    /// <summary>The active hierarchy, from the roots or from a path: names, texts and sprites.</summary>
    public static string Show(string path = null)
    {
        var sb = new StringBuilder();
        if (path == null)
        {
            sb.AppendLine("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            foreach (GameObject root in Engine.RootObjects) Print(sb, root, 0);
        }
        else
        {
            GameObject go = Find(path);
            if (go == null) sb.AppendLine("nothing at " + path);
            else Print(sb, go, 0);
        }
        return sb.ToString();
    }

    private static void Print(StringBuilder sb, GameObject go, int depth)
    {
        // An inactive object is skipped together with its whole subtree.
        if (!go.activeSelf) return;
        sb.Append(' ', depth * 2).Append(go.name);
        foreach (Component c in go.GetComponents<Component>())
        {
            // Only one of text, sprite, toggle or button is shown per component; the fill is
            // checked separately, e.g. 0.5 prints "(fill 0.50)".
            if (c is Text t && t.text.Length > 0) sb.Append(" \"" + t.text + "\"");
            else if (c is Image i && i.sprite != null) sb.Append(" [" + i.sprite.name + "]");
            else if (c is Toggle g) sb.Append(g.isOn ? " (on)" : " (off)");
            else if (c is Button b) sb.Append(b.interactable ? " (button)" : " (button, disabled)");
            if (c is Image f && f.fillAmount < 1f) sb.Append(" (fill " + f.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + ")");
        }
        sb.AppendLine();
        // Children are indented two more spaces per level.
        foreach (Transform child in go.transform) Print(sb, child.gameObject, depth + 1);
    }

    public static IEnumerable<Component> Components()
    {
        // Inactive components are included too; Call filters them by activeInHierarchy.
        foreach (GameObject root in Engine.RootObjects)
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
                yield return c;
    }

    /// <summary>The first active object along a path of names; "(Clone)" may be left out.</summary>
    public static GameObject Find(string path)
    {
        // "/Canvas/Shop/" becomes ["Canvas", "Shop"].
        string[] parts = path.Trim('/').Split('/');
        foreach (GameObject root in Engine.RootObjects)
            foreach (Transform start in root.GetComponentsInChildren<Transform>())
            {
                Transform t = start;
                for (int i = 0; i < parts.Length && t != null; i++)
                {
                    // Each later name must match an active direct child; the first full match in
                    // traversal order wins.
                    if (i > 0) t = t.Cast<Transform>().FirstOrDefault(c => Named(c, parts[i]) && c.gameObject.activeSelf);
                    else if (!Named(t, parts[0])) t = null;
                }
                if (t != null) return t.gameObject;
            }
        return null;
    }

    /// <summary>
    /// "Coin" matches both "Coin" and "Coin(Clone)".
    /// </summary>
    private static bool Named(Transform t, string name) { return t.name == name || t.name == name + "(Clone)"; }
}
