using UnityEngine;
using System.Collections;

/// <summary>
/// Job object.
/// 
/// Created with the input of an IEnumerator (a coroutine).
/// You can then execute the created Job with .Execute() by assigning delegates to it.
/// </summary>
public class Job {
	/// <summary>
	/// The JobEventHandler is the event delegate type for all events such as HasStarted, HasFinished,
	/// BeforeUpdate and AfterUpdate.
	/// </summary>
	public delegate void JobEventHandler();
	
	/// <summary>
	/// HasStarted is triggered when the job starts
	/// </summary>
	public event JobEventHandler HasStarted;
	
	/// <summary>
	/// HasFinished is triggered when the job has finished
	/// </summary>
	public event JobEventHandler HasFinished;
	
	/// <summary>
	/// HasBeenPaused is triggered when the job is paused by .Pause(), HasBeenUnpaused by .Unpause()
	/// </summary>
	public event JobEventHandler HasBeenPaused;
	public event JobEventHandler HasBeenUnpaused;
	
	/// <summary>
	/// HasBeenReset is triggered when the job is reset
	/// </summary>
	public event JobEventHandler HasBeenReset;
	
	/// <summary>
	/// HasStoppedWithoutFinishing is triggered when the job .Stop() is called
	/// </summary>
	public event JobEventHandler HasStoppedWithoutFinishing;
	
	/// <summary>
	/// BeforeUpdate, AfterUpdate are triggered around each step of the coroutine
	/// </summary>
	public event JobEventHandler BeforeUpdate;
	public event JobEventHandler AfterUpdate;
	
	public enum ProgressionState {
		STOPPED_AT_BEGINNING,
		RUNNING,
		PAUSED,
		FINISHED
	};
	
	/// <summary>
	/// Transitions: STOPPED_AT_BEGINNING becomes RUNNING through Execute. RUNNING and PAUSED toggle
	/// through Pause and Unpause. Any state except FINISHED returns to STOPPED_AT_BEGINNING through
	/// Reset. FINISHED is final.
	/// </summary>
	private ProgressionState m_State;          // The current state of the job (running, paused, stopped)
	private IEnumerator m_Coroutine;           // The job coroutine
	private Transform m_Transform;             // The transform assigned to the job
	private JobTimeline m_JobTimeline;         // Job timeline
	/// <summary>
	/// Guards against starting a second driver coroutine when Execute is called again after a
	/// Reset.
	/// </summary>
	private bool m_ExecutedOnce;               // Job can only be executed one time
	
	public ProgressionState State
	{
		get { return m_State; }
	}
	
	public bool AtFirstUpdate()
	{
		return (m_State == ProgressionState.STOPPED_AT_BEGINNING);
	}
	
	public bool IsPaused()
	{
		return (m_State == ProgressionState.PAUSED);
	}
	
	public bool IsRunning()
	{
		return (m_State == ProgressionState.RUNNING);
	}
	
	public bool IsFinished()
	{
		return (m_State == ProgressionState.FINISHED);
	}
	
	/// <summary>
	/// Job constructor
	/// </summary>
	public Job(Transform transform, IEnumerator coroutine)
	{
		m_Transform = transform;
		m_Coroutine = coroutine;
		m_ExecutedOnce = false;
		
		// With a null transform there is no timeline, so Execute changes the state but never
		// advances the coroutine.
		if (transform != null) {
			m_JobTimeline = m_Transform.GetOrAddComponent<JobTimeline>();
			m_JobTimeline.Jobs.Add(this);
		}

		// A job without a coroutine starts out FINISHED, so Pause, Reset and Stop all return false
		// for it.
		if (m_Coroutine == null) {
			m_State = ProgressionState.FINISHED;
		} else {
			m_State = ProgressionState.STOPPED_AT_BEGINNING;
		}
	}
	
	/// <summary>
	/// Same as Job constructor
	/// </summary>
	public static Job Make(Transform transform, IEnumerator coroutine)
	{
		return new Job(transform, coroutine);
	}
	
	/// <summary>
	/// Pause the job only if it is runnning, and returns true if succeed.
	/// </summary>
	public bool Pause()
	{
		if (m_State == ProgressionState.RUNNING) {
			m_State = ProgressionState.PAUSED;
			if (HasBeenPaused != null)
				HasBeenPaused();

			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Unpause the job only if it is paused, and returns true if succeed.
	/// </summary>
	public bool Unpause()
	{
		if (m_State == ProgressionState.PAUSED) {
			m_State = ProgressionState.RUNNING;
			if (HasBeenUnpaused != null)
				HasBeenUnpaused();

			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Resets the job to the beginning, and returns true if succeed
	/// </summary>
	public bool Reset()
	{
		if (m_Coroutine != null && m_State != ProgressionState.FINISHED) {
			// IEnumerator.Reset on compiler-generated iterators throws NotSupportedException. This
			// only works for enumerators that implement Reset.
			m_Coroutine.Reset();
			m_State = ProgressionState.STOPPED_AT_BEGINNING;
			if (HasBeenReset != null)
				HasBeenReset();

			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Stops the job and returns true if succeed.
	/// </summary>
	public bool Stop()
	{
		// Stop only marks the job FINISHED. The driver loop sees that state on its next frame and
		// exits, and HasFinished is not raised.
		if (m_Coroutine != null && m_State != ProgressionState.FINISHED) {
			m_State = ProgressionState.FINISHED;
			if (HasStoppedWithoutFinishing != null)
				HasStoppedWithoutFinishing();

			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Executes the job as soon as it is called
	/// </summary>
	public Job Execute()
	{
		if (m_Coroutine == null) {
			m_State = ProgressionState.FINISHED;
		} else if (m_State == ProgressionState.STOPPED_AT_BEGINNING) {
			m_State = ProgressionState.RUNNING;
			if (HasStarted != null)
				HasStarted();

			// After a Reset the existing driver loop is still running and waiting in
			// STOPPED_AT_BEGINNING. Execute only needs to flip the state back to RUNNING for that
			// loop to resume.
			if (!m_ExecutedOnce && m_JobTimeline != null) {
				m_JobTimeline.StartCoroutine(_Execute());
				m_ExecutedOnce = true;
			}
		}
		
		return this;
	}
	
	/// <summary>
	/// Runs on the timeline's MonoBehaviour and polls the state every frame. This lets Pause, Reset
	/// and Stop take effect between steps of the coroutine.
	/// </summary>
	private IEnumerator _Execute()
	{
		bool running = true;
		
		if (m_Coroutine == null) {
			m_State = ProgressionState.FINISHED;
		}
		
		while(running) {
			switch (m_State) {
			case ProgressionState.STOPPED_AT_BEGINNING:
				yield return null;
				break;
			case ProgressionState.PAUSED:
				yield return null;
				break;
			case ProgressionState.RUNNING:
				if (BeforeUpdate != null) {
					BeforeUpdate();
				}
				
				// AfterUpdate fires before the state changes to FINISHED, so it is raised for the
				// last step as well.
				if (m_Coroutine.MoveNext() == false) {
					if (AfterUpdate != null) {
						AfterUpdate();
					}
					
					m_State = ProgressionState.FINISHED;
					if (HasFinished != null)
						HasFinished();
				} else {
					if (AfterUpdate != null) {
						AfterUpdate();
					}
					
					// Yields the inner coroutine's own instruction, such as WaitForSeconds, so
					// Unity applies that wait before the next step.
					yield return m_Coroutine.Current;
				}
				
				break;
			case ProgressionState.FINISHED:
				running = false;
				break;
			}
		}
	}
}
