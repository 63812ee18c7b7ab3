// The start: does the engine's part for the scripts (builds the levels, runs frames, passes typed
// input on) and no more. dotnet run --project example -- [LEVEL], TSHangar when none; then one
// command a line (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BulletMLLib;
using Fenrirex.BulletML;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        // With no argument, the hangar level loads.
        Levels.Start(args.Length > 0 ? args[0] : "TSHangar");
        string line;
        // The loop runs until input ends, when ReadLine returns null.
        while ((line = Console.ReadLine()) != null) {
            // Everything after a # is dropped and repeated spaces collapse, so a blank or
            // comment-only line is skipped.
            string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            try {
                Command(words);
            } catch (Exception e) {
                // Errors thrown inside a method called by reflection arrive wrapped, so the inner
                // message is printed. The loop then goes on with the next line.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        // The engine writes PlayerPrefs when the program quits.
        PlayerPrefs.Save();
    }

    static void Command(string[] words)
    {
        // The name is every word between the command and the last word. "button Jump Up 1" gives
        // "Jump Up".
        string name = string.Join(" ", words.Skip(1).Take(words.Length - 2));
        switch (words[0]) {
            case "wait":
                Host.Run(Number(words[1]));
                break;
            case "touch":
                Host.Touch(Number(words[1]), Number(words[2]));
                break;
            case "release":
                Host.Release();
                break;
            case "key":
                // The key must be spelled as a KeyCode member, such as Escape; an unknown name
                // throws and is reported as an error.
                Host.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "pad":
                // Everything after the pad index is passed on as one string.
                Host.Pad(int.Parse(words[1]), string.Join(" ", words.Skip(2)));
                break;
            case "button":
                // Only a last word of 1 counts as pressed; anything else counts as released.
                Host.Button(name, words.Last() == "1");
                break;
            case "axis":
                Host.Axis(name, Number(words.Last()));
                break;
            case "show":
                Show(string.Join(" ", words.Skip(1)));
                break;
            case "bulletml":
                BulletMLExample();
                break;
            default:
                // Any other first word is taken as an object name, the second as a method, and the
                // rest as its arguments.
                Call(words[0], words[1], words.Skip(2).ToArray());
                break;
        }
    }

    /// <summary>
    /// The invariant culture reads "0.5" the same on every machine.
    /// </summary>
    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    static GameObject Find(string name)
    {
        GameObject g = Host.Find(name);
        // Throwing here lets Call and Show report a missing object through the error line in Main.
        if (g == null)
            throw new ArgumentException("no object named " + name);
        return g;
    }

    /// <summary>Calls a public method of a component of the object, as a button would.</summary>
    static void Call(string objectName, string method, string[] args)
    {
        // The first component with a public method of that name and parameter count is the one
        // called. The Transform is included in the search.
        foreach (Component c in Find(objectName).GetComponents(typeof(Component))) {
            MethodInfo m = c.GetType().GetMethods().FirstOrDefault(mi => mi.Name == method && mi.GetParameters().Length == args.Length);
            if (m == null)
                continue;
            // Enum arguments are matched by member name and others are converted with the
            // invariant culture. For example, "PurchaseManager BuyItem 001" passes the string
            // "001", and "FlowView Pan 1" passes the int 1.
            object[] values = m.GetParameters().Select((p, i) => p.ParameterType.IsEnum
                ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            object result = m.Invoke(c, values);
            if (m.ReturnType != typeof(void))
                Console.WriteLine("-> " + Format(result));
            return;
        }
        throw new ArgumentException("no public " + method + " with " + args.Length + " arguments on " + objectName);
    }

    /// <summary>The object's active state and position, and its components' simple values.</summary>
    static void Show(string objectName)
    {
        GameObject g = Find(objectName);
        Console.WriteLine(g.name + ": active " + g.activeSelf + ", in hierarchy " + g.activeInHierarchy + ", position " + g.transform.position);
        // The Transform is left out because its position is already printed on the line above.
        foreach (Component c in g.GetComponents(typeof(Component)).Where(c => !(c is Transform))) {
            var values = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.DeclaringType != typeof(MonoBehaviour) && f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(UnityEngine.Object) && Simple(f.FieldType))
                .Select(f => f.Name.Replace("<", "").Replace(">k__BackingField", "") + "=" + Format(f.GetValue(c)));
            Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", values));
        }
    }

    static bool Simple(Type t)
    {
        // Arrays and List<T> count as simple when their elements do, checked recursively: int[]
        // and List<string> pass, GameObject[] does not.
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Vector3) || t == typeof(Sprite) || t == typeof(Material)
            || (t.IsArray && Simple(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Simple(t.GetGenericArguments()[0]));
    }

    static string Format(object value)
    {
        IEnumerable items = value as IEnumerable;
        // A string is also IEnumerable, so it is kept out of the bracket form. An int array {1000,
        // 2500} prints as [1000 2500].
        if (items != null && !(value is string))
            return "[" + string.Join(" ", items.Cast<object>()) + "]";
        return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// An empty implementation is enough to pass to the BulletObject and TopBullet constructors
    /// below.
    /// </summary>
    class ExampleBulletManager : IBulletManager { }

    /// <summary>The short BulletML library example: a bank with two bullets, a bullet spawned and moved.</summary>
    static void BulletMLExample()
    {
        BulletBank bank = ScriptableObject.CreateInstance<BulletBank>();
        bank.CreateBullet();
        bank.CreateBullet();
        foreach (BulletBankEntry entry in bank.bullets)
            Console.WriteLine("bank: " + entry.name + ", lives " + entry.TimeToLiveInSeconds + " s, destroyed off screen " + entry.DestroyWhenOutOfScreen);
        ExampleBulletManager manager = new ExampleBulletManager();
        GameObject source = new GameObject("BulletSource");
        BulletObject bullet = new BulletObject(manager, source) { Label = "shot" };
        // The handler is attached before InitBullet, so it is already in place for any spawn
        // raised during that call.
        bullet.OnBulletSpawned += (spawned, label) => Console.WriteLine("spawned " + label + " from " + spawned.Parent.name);
        bullet.InitBullet();
        // X and Y are set after InitBullet, and position is printed afterwards.
        bullet.X = 1.5f;
        bullet.Y = -2f;
        Console.WriteLine("bullet at " + bullet.position);
        TopBullet top = new TopBullet(manager, source.AddComponent<BulletSourceScript>());
        Console.WriteLine("top bullet at " + top.position + " from " + top.Parent.name);
    }
}
