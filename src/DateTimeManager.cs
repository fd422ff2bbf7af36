#region

using System;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class DateTimeManager : MonoBehaviour
{
    private DateTime time;
    private string text;
    public Text displayText;

    // Use this for initialization
    private void Start()
    {
    }

    /// <summary>
    /// Refreshes the on-screen clock every physics step.
    /// </summary>
    private void FixedUpdate()
    {
        this.GetDatetime();
        this.UpdateDisplay();
    }

    private void GetDatetime()
    {
        this.time = DateTime.Now;
        // Uses the system's local time, on a 12-hour clock, and the current culture for the AM/PM
        // marker.
        this.text = this.time.ToString("dd/MM/yyy hh:mm tt");
    }

    private void UpdateDisplay()
    {
        this.displayText.text = this.text;
    }
}
