using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    StringWriter output = new StringWriter();

    Scene NewScene()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        File.Delete(PlayerPrefs.path);
        Console.SetOut(output);
        return new Scene();
    }

    [Fact]
    public void Quit()
    {
        var scene = NewScene();
        scene.Execute("send MainScreen ButtonQuit");
        Assert.Contains("Leave the forest?", output.ToString());
        scene.Execute("send DialogScreen Confirmed");
        Assert.True(Application.isQuitting);
    }
}
