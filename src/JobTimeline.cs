using UnityEngine;
using System.Collections.Generic; // for "List"

/// <summary>
/// Job Timeline.
/// 
/// Manages Job object in a list for each transform, and is automatically
/// called.
/// </summary>
public class JobTimeline : MonoBehaviour {
	public int Count;

	public List<Job> Jobs;                                // job list per transform
	
	void Awake()
	{
		Jobs = new List<Job>();
	}
	
	void Update()
	{
		if (Jobs.Count > 0)
		{
			// Finished jobs are removed here, which drops the list's reference to them. The
			// timeline component itself stays on the object.
			Jobs.RemoveAll(item => item.IsFinished());
		}
	}
}
