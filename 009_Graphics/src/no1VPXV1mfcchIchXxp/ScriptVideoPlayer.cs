/*
 * Wraps a GVideoPlayer so scripts can reach its media source, position, time and play, pause and
 * stop controls through IVideoPlayer. The source accessors and the three controls run on the
 * dispatcher of the player's Component and discard any exception. Position, CurrentTime and
 * TotalTime call the player directly on the caller's thread.
 */
using System;
using System.Windows.Threading;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace no1VPXV1mfcchIchXxp
{
	internal class ScriptVideoPlayer : ScriptAbstracGObject, IVideoPlayer
	{
		/// <summary>
		/// Held as object and cast to GVideoPlayer or AbstractGObject at each use.
		/// </summary>
		private object videoPlayer;

		public ScriptVideoPlayer(GVideoPlayer a)
			: base((AbstractGObject)a)
		{
			videoPlayer = a;
		}

		string IVideoPlayer.MRL
		{
			get
			{
				// Returned as-is if any step of the lookup throws.
				string mrlValue = "";
				((DispatcherObject)((AbstractGObject)videoPlayer).Component).Dispatcher.Invoke((Action)delegate
				{
					try
					{
						Graphics.Objects.Properties.GVideoFileConfig videoConfig = ((GVideoPlayer)videoPlayer).MRL;
						mrlValue = videoConfig.SrcFile.SourceFile.Expression;
					}
					catch (Exception)
					{
					}
				});
				return mrlValue;
			}
			set
			{
				((DispatcherObject)((AbstractGObject)videoPlayer).Component).Dispatcher.Invoke((Action)delegate
				{
					try
					{
						Graphics.Objects.Properties.GVideoFileConfig videoConfig = ((GVideoPlayer)videoPlayer).MRL;
						// The new value is written only when an expression already exists, but
						// SetMrl runs either way.
						if (videoConfig.SrcFile.SourceFile.Expression != null)
						{
							videoConfig.SrcFile.SourceFile.Expression = value;
						}
						((GVideoPlayer)videoPlayer).SetMrl();
					}
					catch (Exception)
					{
					}
				});
			}
		}

		public float Position
		{
			get
			{
				// The overload taking a bool reads the value, while the float overload sets it.
				return ((GVideoPlayer)videoPlayer).Position(Dummy: true);
			}
			set
			{
				((GVideoPlayer)videoPlayer).Position(value);
			}
		}

		public double CurrentTime
		{
			get
			{
				return ((GVideoPlayer)videoPlayer).CurrentTime(Dummy: true);
			}
			set
			{
				((GVideoPlayer)videoPlayer).CurrentTime(value);
			}
		}

		public int TotalTime => ((GVideoPlayer)videoPlayer).TotalTime();

		void IVideoPlayer.Play()
		{
			((DispatcherObject)((AbstractGObject)videoPlayer).Component).Dispatcher.Invoke((Action)delegate
			{
				// Invoke blocks the caller until this delegate finishes on the dispatcher thread.
				try
				{
					((GVideoPlayer)videoPlayer).PlayAsync();
				}
				catch (Exception)
				{
				}
			});
		}

		void IVideoPlayer.Pause()
		{
			((DispatcherObject)((AbstractGObject)videoPlayer).Component).Dispatcher.Invoke((Action)delegate
			{
				try
				{
					((GVideoPlayer)videoPlayer).Pause();
				}
				catch (Exception)
				{
				}
			});
		}

		void IVideoPlayer.Stop()
		{
			((DispatcherObject)((AbstractGObject)videoPlayer).Component).Dispatcher.Invoke((Action)delegate
			{
				try
				{
					((GVideoPlayer)videoPlayer).Stop();
				}
				catch (Exception)
				{
				}
			});
		}
	}
}
