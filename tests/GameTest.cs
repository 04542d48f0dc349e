using System;
using System.IO;
using System.Linq;
using UnityEngine;

// Base of the tests: a fresh save folder, the game booted in-process as the example boots it,
// what the game logs captured, and the same random numbers every run.
public abstract class GameTest : IDisposable {
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "flower-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest() {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Console.SetOut(log);
        // Bugs spawn and flowers are placed at random: every test plays the same game each run.
        UnityEngine.Random.InitState(1);
    }

    // Runs example commands (wait, press, tap, cell, drag, click, key) one after another.
    protected void Run(params string[] lines) {
        foreach (string line in lines) {
            Game.Run(line);
        }
    }

    // The text of an active UI Text (null when inactive), and the flowers on the field.
    protected static string Text(string name) => Game.Find(name)?.GetComponent<UnityEngine.UI.Text>().text;
    protected static O_Flower[] Flowers() => Engine.AllGameObjects().Where(g => g != null && g.activeInHierarchy)
        .Select(g => g.GetComponent<O_Flower>()).Where(f => f != null).ToArray();

    // A first run taken past its tutorial (Skip): the stage of a normal run at wave 1, 150 water.
    protected void StartRun() {
        Game.Boot();
        Run("wait 1", "press TitleStartButton", "wait 2", "press SkipButton", "wait 3");
    }

    public void Dispose() {
        Console.SetOut(console);
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
