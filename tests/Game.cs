using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine, its scenes and PlayerPrefs are one per process, as on a phone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test's game: a fresh server stand-in, its own PlayerPrefs file and a Player that loads the
/// scene and runs the commands a user's taps become.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly GameServer server = new GameServer();
    public readonly Player player = new Player();
    public readonly StringWriter log = new StringWriter();
    readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public Game(string scene = "login")
    {
        Environment.SetEnvironmentVariable("GAME_SERVER", server.url);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(folder, "prefs.json"));
        Console.SetOut(log);
        Do("scene " + scene, "wait 0.1");
    }

    /// <summary>Logs in on the login scene with the data file's account, then loads the scene.</summary>
    public static Game LoggedIn(string scene)
    {
        var game = new Game();
        game.Do("type Canvas/username 13800000000", "type Canvas/password secret", "call Canvas/loginBtn LoginScript.loginButtonDidClick", "wait 0.2");
        Assert.Equal("main", game.Scene);
        game.Do("scene " + scene, "wait 0.2");
        return game;
    }

    public PlayerData Account { get { return server.data.players[0]; } }
    public string Scene { get { return Engine.sceneName; } }
    public string Folder { get { return folder; } }

    public void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.Null(player.Run(command));
        }
    }

    public GameObject this[string path]
    {
        get { return player.Find(path) ?? throw new Xunit.Sdk.XunitException("no object " + path); }
    }

    public string Text(string path) { return this[path].GetComponent<Text>().text; }
    public bool Shown(string path) { return this[path].activeInHierarchy; }
    public bool Interactable(string path) { return this[path].GetComponent<Button>().interactable; }
    public Sprite Sprite(string path) { return this[path].GetComponent<Image>().sprite; }

    public void Dispose()
    {
        server.Dispose();
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }
}
