using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

// The stand-in engine is global: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as a user does and drives it with the start's typed commands.</summary>
static class Play {
    public static StringWriter Log;

    public static void Lobby() {
        Log = new StringWriter();
        Console.SetOut(Log);
        Scenes.Start();
    }

    public static void Lesson() {
        Lobby();
        Do("click SingleButton", "wait 0.2");
    }

    public static void Do(params string[] lines) {
        foreach (string line in lines) Commands.Do(line);
    }

    /// <summary>The file chooser's answer: the next input line.</summary>
    public static void Choose(string path) {
        Console.SetIn(new StringReader(path + "\n"));
    }

    public static string Data(string file) { return Path.Combine(AppContext.BaseDirectory, "Data", file); }

    public static GameObject Obj(string name) { return Commands.Find(name); }
    public static T Get<T>(string name) { return Obj(name).GetComponent<T>(); }
    public static string Text(string name) { return Get<UnityEngine.UI.Text>(name).text; }
    public static bool Shown(string name) { return Get<Renderer>(name).enabled; }

    public static GameObject Player => Get<PlayerManager>("PlayerManager").localPlayer;
    public static void MakeStudent() { Player.GetComponent<PlayerNetworkController>().isTeacher = false; }

    public static void Near(Vector3 expected, Vector3 actual) {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + " but was " + actual);
    }
}
