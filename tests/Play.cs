using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A start of the example in a folder of its own (or the folder of an earlier start): its scene,
/// its commands, and what it printed.
/// </summary>
public class Play
{
    public const string Standard = "click Canvas/Library/Pages/Page1/Standard";
    public const string Animals = "click Canvas/Library/Pages/Page2/Animals";
    public const string Center = "tap 384 512";
    public static readonly Color32 Red = new Color32(255, 0, 0, 255);
    public static readonly Color32 Orange = new Color32(255, 128, 0, 255);
    public static readonly Color32 Green = new Color32(0, 160, 0, 255);
    public static readonly Color32 Blue = new Color32(0, 0, 255, 255);
    public static readonly Color32 Black = new Color32(0, 0, 0, 255);
    public static readonly Color32 Clear = new Color32(0, 0, 0, 0);
    public readonly Game Game;
    public readonly string Folder;
    private readonly StringWriter m_Out = new StringWriter();

    public Play(string folder = null)
    {
        Folder = folder ?? Path.Combine(Path.GetTempPath(), "colouring-tests", Guid.NewGuid().ToString("N"));
        Console.SetOut(m_Out);
        Game = new Game(Folder);
    }

    /// <summary>A start that has made its thumbnails.</summary>
    public static Play Started(string folder = null)
    {
        Play play = new Play(folder);
        play.Do("wait 2");
        return play;
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        int start = m_Out.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            Game.Run(command);
        }
        return m_Out.ToString().Substring(start);
    }

    public string Log
    {
        get { return m_Out.ToString(); }
    }

    /// <summary>Opens a picture of the Standard collection in the editor.</summary>
    public string Edit(string picture)
    {
        return Do(Standard, "wait 1", "click Canvas/Preview/Content/" + picture, "wait 1");
    }

    public static GameObject Get(string path)
    {
        return Game.Locate(path).gameObject;
    }

    public static bool Shown(string path)
    {
        return Get(path).activeInHierarchy;
    }

    public static Color32 ColorOf(string path)
    {
        return Get(path).GetComponent<Image>().color;
    }

    /// <summary>The painted picture's pixels.</summary>
    public Color32[] Pixels()
    {
        return ((Texture2D)Game.m_Filler.GetComponent<Renderer>().sharedMaterial.mainTexture).GetPixels32();
    }

    /// <summary>The painted picture's pixel at the middle of the screen.</summary>
    public Color32 Middle()
    {
        return Pixels()[256 * 512 + 256];
    }

    /// <summary>The picture saved in the prefs under that key.</summary>
    public static Texture2D Saved(string key)
    {
        Texture2D tex = new Texture2D(0, 0);
        Assert.True(tex.LoadImage(Convert.FromBase64String(PlayerPrefs.GetString(key))));
        return tex;
    }

    public static Texture2D Thumb(string path)
    {
        return Get(path + "/Panel/Image").GetComponent<Image>().sprite.texture;
    }
}
