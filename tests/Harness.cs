using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One player's game as the host joins it (the host's scenes and prefabs on the engine stand-in),
/// talking to the server stand-in started in-process on a free loopback port. Frames are stepped
/// with chosen lengths; only the network is waited for.
/// </summary>
public sealed class Play : IDisposable
{
    static bool registered;
    public readonly GameServer.Server Server;
    public readonly string DataDir;
    public readonly List<string> Output = new List<string>();

    public Play(bool withServer = true, double countdownSeconds = 60)
    {
        DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        int port = 1;
        if (withServer)
        {
            Server = new GameServer.Server(0, countdownSeconds) { LeadInSeconds = 0 };
            Server.Start();
            port = Server.Port;
        }
        Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + port);
        EngineHost.Setup(DataDir);
        EngineHost.Output = line => { lock (Output) Output.Add(line); };
        if (!registered)
        {
            Host.Scenes.RegisterAll();
            registered = true;
        }
    }

    /// <summary>Loads a scene and runs the frame that builds it.</summary>
    public void Load(string scene)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        Step(0.02f);
    }

    public void Step(float seconds, float frame = 0.1f)
    {
        for (float done = 0; done < seconds - 1e-4f; done += frame)
            EngineHost.Step(Math.Min(frame, seconds - done));
    }

    /// <summary>
    /// Waits for the network: steps frames as long as the real time gone by, so the game's clock
    /// keeps pace with the server's, until the condition holds; fails after ten real seconds.
    /// </summary>
    public void Until(Func<bool> condition, string what)
    {
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > 10)
                throw new Xunit.Sdk.XunitException("timed out waiting for " + what);
            System.Threading.Thread.Sleep(5);
            double now = clock.Elapsed.TotalSeconds;
            EngineHost.Step((float)(now - last));
            last = now;
        }
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>Every component of the type in the scene, inactive ones too.</summary>
    public static T[] All<T>() where T : Component =>
        EngineHost.SceneRoots().SelectMany(root => root.GetComponentsInChildren<T>(true)).ToArray();

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>Starts the game, names the player and waits until mode select shows.</summary>
    public void LogIn(string name = "Archer")
    {
        PlayerPrefs.SetString("OnlineUsername", name);
        Load("Start Menu");
        OnlineSceneManager.loadSelectMode();
        Until(() => Find<OnlineSelectModeController>() != null, "mode select");
    }

    /// <summary>Logs in, stakes on a mode and waits for the opponent to be paired and the match to load.</summary>
    public void StartMatch(Opponent opponent, byte mode, bool allIn = false)
    {
        LogIn();
        OnlineSelectModeController select = Find<OnlineSelectModeController>();
        if (mode == OnlineLoadingCommunicate.GameMode.countdown) select.Countdown(); else select.Survival();
        if (allIn) Find<OnlineSelectBetController>().allinButton(); else Find<OnlineSelectBetController>().singleButton();
        Until(() => Scene == "Loading", "the loading scene");
        opponent.Join(mode);
        string match = mode == OnlineLoadingCommunicate.GameMode.countdown ? "Countdown" : "Survival";
        Until(() => Scene == match, match);
        opponent.Expect("doneseachmatch");
        Step(1);
    }

    public bool Printed(string text)
    {
        lock (Output) return Output.Any(line => line.Contains(text));
    }

    public void Dispose()
    {
        socketplugin.ShareNetWork.close();
        Server?.Stop();
        EngineHost.Output = Console.WriteLine;
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}

/// <summary>A second device on the server, speaking the wire protocol over a raw connection.</summary>
public sealed class Opponent : IDisposable
{
    readonly TcpClient client;
    readonly StreamReader reader;
    readonly StreamWriter writer;
    public readonly string Device = "opponent-" + Guid.NewGuid().ToString("N");

    public Opponent(GameServer.Server server, string name = "Rival", string country = "VN")
    {
        client = new TcpClient("127.0.0.1", server.Port);
        reader = new StreamReader(client.GetStream(), Encoding.UTF8);
        writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        Send("calllogin", new { name, weaponid = 2, hatid = 1, winrate = 50, winstreak = 1, country });
        Expect("donelogin");
    }

    public void Send(string cmd, object fields = null)
    {
        var message = new Dictionary<string, object> { ["cmd"] = cmd, ["device"] = Device };
        if (fields != null)
            foreach (var property in fields.GetType().GetProperties())
                message[property.Name] = property.GetValue(fields);
        writer.WriteLine(JsonSerializer.Serialize(message));
    }

    public void Join(byte type, long coins = 1000) =>
        Send("calljoinmatch", new { type, winrate = 50, winstreak = 1, coins, weaponid = 2, hatid = 1 });

    /// <summary>Reads lines until one with this cmd arrives, and returns it.</summary>
    public JsonElement Expect(string cmd)
    {
        client.ReceiveTimeout = 10000;
        while (true)
        {
            string line = reader.ReadLine() ?? throw new Xunit.Sdk.XunitException("connection closed before " + cmd);
            JsonElement message = JsonDocument.Parse(line).RootElement;
            if (message.GetProperty("cmd").GetString() == cmd)
                return message;
        }
    }

    public void Dispose() => client.Dispose();
}
