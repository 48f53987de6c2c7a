using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh program would: fresh statics in the game, the stand-ins and the
/// host, its own PlayerPrefs file, and the printed output captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected Host host;
    protected readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;
    private readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

    // The statics as a fresh program has them, read before any test ran.
    private static readonly List<KeyValuePair<FieldInfo, object>> pristine = readStatics();

    protected GameTest()
    {
        freshProgram();
        Console.SetOut(output);
    }

    /// <summary>Statics as a fresh program has them: collections new and empty, other values put back.</summary>
    private void freshProgram()
    {
        foreach (KeyValuePair<FieldInfo, object> pair in pristine)
        {
            object v = pair.Value;
            bool shared = v == null || v is string || v is Delegate || v.GetType().IsValueType;
            pair.Key.SetValue(null, shared ? v : Activator.CreateInstance(v.GetType()));
        }
        PlayerPrefs.path = prefsFile;
        host = new Host();
    }

    /// <summary>Ends the program with the quit command, which writes the profile (unless told not to save:
    /// then it ends as if killed), and starts it again on it.</summary>
    protected void restart(bool save = true)
    {
        if (save)
            host.run("quit");
        freshProgram();
        host.start();
    }

    private static List<KeyValuePair<FieldInfo, object>> readStatics()
    {
        var values = new List<KeyValuePair<FieldInfo, object>>();
        foreach (Type anchor in new[] { typeof(XGlobal), typeof(EngineLoop), typeof(Host) })
        {
            foreach (Type type in anchor.Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters)
                    continue;
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly)
                        values.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
                }
            }
        }
        return values;
    }

    /// <summary>Starts on a profile with this much gold and diamonds, as stored values.</summary>
    protected void start(float gold = 0, float diamond = 0)
    {
        if (gold != 0)
            PlayerPrefs.SetFloat("Gold", gold);
        if (diamond != 0)
            PlayerPrefs.SetFloat("Diamond", diamond);
        host.start();
    }

    /// <summary>Starts and goes from the main menu to the garage.</summary>
    protected void garage(float gold = 0, float diamond = 0)
    {
        start(gold, diamond);
        run("tap Garage/Dialogs/MainMenu/Btn-Garage");
    }

    protected void run(params string[] commands)
    {
        foreach (string command in commands)
            host.run(command);
    }

    protected static string text(string path)
    {
        return Host.find(path).GetComponent<Text>().text;
    }

    protected static bool shown(string path)
    {
        return Host.find(path).activeInHierarchy;
    }

    protected string printed()
    {
        return output.ToString();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefsFile);
    }
}
