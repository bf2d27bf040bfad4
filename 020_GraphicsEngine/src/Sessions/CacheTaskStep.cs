namespace Sessions
{
	/// <summary>
	/// The step a queued session asks of the graphics engine. The queue side names them as it
	/// queues them (Command: open a screen, Queued: close it, Pending: pre-cache it); the engine's
	/// ProcessTasks reads the same steps as Open, Close and Precache.
	/// </summary>
	internal enum CacheTaskStep
	{
		Command,
		Queued,
		Pending,
		Open = Command,
		Close = Queued,
		Precache = Pending
	}

	internal static class SessionStateSteps
	{
		/// <summary>The step the session was queued for.</summary>
		internal static CacheTaskStep GetStep(this SessionState state)
		{
			return state.Handler;
		}
	}
}
