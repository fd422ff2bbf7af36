using UnityEngine;

/// <summary>
/// Per-player stats for four fixed players; other scripts read and write these public fields
/// directly.
/// </summary>
public class PlayerStatManager : MonoBehaviour
{
    /// <summary>
    /// Fields default to zero and nothing here resets or clamps them.
    /// </summary>
    public int p1Money, p1SwatKills, p1PlayerKills;
    public int p2Money, p2SwatKills, p2PlayerKills;
    public int p3Money, p3SwatKills, p3PlayerKills;
    public int p4Money, p4SwatKills, p4PlayerKills;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
