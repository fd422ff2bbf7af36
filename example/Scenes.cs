using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the example: one builder per scene name, registered with the stand-in host so that
/// Application.LoadLevel reaches it. Missing art is a blank placeholder named after its field.
/// </summary>
public static partial class Scenes
{
    public static void RegisterAll()
    {
        Host.RegisterScene("MainMenu1", MainMenu);
        Host.RegisterScene("InstructionsMenu1", InstructionsMenu);
        Host.RegisterScene("GreyBoxTest1", () => Level(true));
        Host.RegisterScene("Exhibition1", () => Level(false));
        Host.RegisterScene("EndMenu1", EndMenu);
        Host.RegisterScene("RoundMenu", RoundMenu);
    }

    /// <summary>
    /// Every scene: a camera looking down on the arena from the south, and the AudioManager with its clips.
    /// </summary>
    private static AudioManager Common()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 30, -20);
        camera.transform.LookAt(Vector3.zero);
        camera.AddComponent<Camera>();

        var audio = new GameObject("AudioManager") { tag = "AudioManager" }.AddComponent<AudioManager>();
        audio.playerShootClips = Clips("playerShootClips", 0.3f);
        audio.playerMaleDeathClips = Clips("playerMaleDeathClips", 1f);
        audio.playerFemaleDeathClips = Clips("playerFemaleDeathClips", 1f);
        audio.playerMaleTauntClips = Clips("playerMaleTauntClips", 1f);
        audio.playerFemaleTauntClips = Clips("playerFemaleTauntClips", 1f);
        audio.playerMaleNiceClips = Clips("playerMaleNiceClips", 1f);
        audio.playerFemaleNiceClips = Clips("playerFemaleNiceClips", 1f);
        audio.helicopterAudioClip = Clip("helicopterAudioClip", 4f);
        audio.vaultCrackClip = Clip("vaultCrackClip", 2f);
        audio.glassBreakClip = Clip("glassBreakClip", 1f);
        audio.attackHitClips = Clips("attackHitClips", 0.3f);
        audio.attackMissClips = Clips("attackMissClips", 0.3f);
        audio.gameBackroundMusic = Clip("gameBackroundMusic", 60f);
        audio.menuBackgroundMusic = Clip("menuBackgroundMusic", 60f);
        audio.menuSelectionClip = Clip("menuSelectionClip", 0.3f);
        return audio;
    }

    private static AudioClip Clip(string name, float length)
    {
        return new AudioClip { name = name, length = length };
    }

    private static AudioClip[] Clips(string name, float length)
    {
        return new[] { Clip(name, length) };
    }

    private static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    /// <summary>
    /// A new object under parent (or at the root), at a local position.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// A new object that starts hidden.
    /// </summary>
    private static GameObject MakeHidden(string name, Transform parent = null)
    {
        GameObject go = Make(name, parent);
        go.SetActive(false);
        return go;
    }

    private static Text MakeText(string name, string text = "")
    {
        Text t = Make(name).AddComponent<Text>();
        t.text = text;
        return t;
    }
}
