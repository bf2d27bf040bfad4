/*
 * Declares an internal callback type that receives an array of alarm event items together with a
 * cancellation token.
 */
using System.Threading;
using Kernel.Alarm;

namespace AlarmItemsCallbacks;

internal delegate void AlarmItemsHandler(EventItem[] items, CancellationToken cancellationToken);
