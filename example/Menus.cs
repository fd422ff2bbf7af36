using UnityEngine;

public static partial class Scenes
{
    private static void MainMenu() { Common(); }
    private static void InstructionsMenu() { Common(); }
    private static void EndMenu() { Common(); }
    private static void RoundMenu() { Common(); }
}
