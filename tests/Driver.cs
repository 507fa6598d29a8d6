// Drives the scenes as example/ builds them, through the example's own commands, on a fresh engine
// and a fresh data folder for each test. A script's exception (the console) fails the test.
using System;
using System.IO;
using System.Linq;
using System.Text;
using LitJson;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Driver : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "sanding-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter console = new StringWriter();
    readonly TextWriter stderr = Console.Error;

    protected Driver()
    {
        EngineHost.Reset();
        EngineHost.DataPath = dataPath;
        UnityEngine.Random.InitState(7);
        Console.SetError(console);
    }

    public void Dispose()
    {
        Console.SetError(stderr);
        EngineHost.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        Assert.Equal("", console.ToString());
    }

    protected static void Open(string scene) => Scenes.Open(scene);

    // Runs the player's commands (each followed by a frame); none may fail.
    protected static void Do(params string[] commands)
    {
        foreach (string c in commands)
        {
            var output = new StringWriter();
            Commands.Run(c, output);
            Assert.Equal("", output.ToString());
        }
    }

    protected static string Screen()
    {
        var output = new StringWriter();
        Commands.Run("screen", output);
        return output.ToString();
    }

    protected static T Find<T>() where T : Component
        => EngineHost.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).First(c => c != null);

    protected static string TextOf(string objectName) => GameObject.Find(objectName).GetComponent<TMP_Text>().text;

    protected static T Get<T>(object target, string field) => (T)Commands.Field(target, field).GetValue(target);

    // The save file, decrypted as SaveDataScript reads it.
    protected SaveDataScript.SaveData SavedFile()
    {
        byte[] bytes = Find<SaveDataScript>().AesDecrypt(File.ReadAllBytes(Path.Combine(dataPath, "savedata.dat")));
        return JsonMapper.ToObject<SaveDataScript.SaveData>(Encoding.UTF8.GetString(bytes));
    }
}
