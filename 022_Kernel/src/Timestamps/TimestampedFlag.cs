/*
 * Pairs an active flag with a caller-supplied time, both fixed at construction and read only
 * through getters.
 */
using System;

namespace Timestamps
{
	class TimestampedFlag
	{
		private bool isActive;
		private DateTime timestamp;

		public TimestampedFlag(
			bool c,
			DateTime d
			)
		{
			timestamp = DateTime.Now;
			isActive = c;
			timestamp = d;
		}

		public bool GetIsActive()
		{
			return isActive;
		}

		public DateTime GetTimestamp()
		{
			return timestamp;
		}
	}
}
