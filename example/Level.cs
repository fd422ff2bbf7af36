using UnityEngine;

public static partial class Scenes
{
    private static void Level(bool tutorial) { Common(); }
}
