/*
 * Wraps a GVideoPlayer so scripts can use it through IVideoPlayer. MRL access and Play, Pause and
 * Stop are sent to the component's dispatcher with Dispatcher.Invoke, which blocks the caller
 * until the work has run. Each dispatched method catches its own exceptions. Position, CurrentTime
 * and TotalTime call the player directly on the caller's thread. The player field holds the object
 * passed to the base constructor and is cast to GVideoPlayer or AbstractGObject at each use.
 */
namespace VideoPlayerScripts
{
    using System.Windows.Threading;
    using Graphics.Objects.ScriptObjects;

    internal partial class ScriptVideoPlayer : Graphics.Objects.ScriptObjects.ScriptAbstracGObject, Graphics.Objects.ScriptObjects.IVideoPlayer, Graphics.Objects.ScriptObjects.IAbstractGObject
    {
        /// <summary>
        /// Set only in the constructor; it is typed as object, so every member must cast it.
        /// </summary>
        private object player;

        public ScriptVideoPlayer(Graphics.Objects.GVideoPlayer a) : base(a)
        {
            this.player = a;
        }

        string Graphics.Objects.ScriptObjects.IVideoPlayer.MRL
        {
            get
            {
                // Each get uses a new reader to bring the text back from the dispatcher thread;
                // MrlText starts empty, so a failed read returns an empty string.
                var reader = new MrlReader();
                reader.Owner = this;
                reader.MrlText = "";
                ((Graphics.Objects.AbstractGObject)player).Component.Dispatcher.Invoke(
                    reader.ReadMrl);
                return reader.MrlText;
            }

            set
            {
                // Invoke waits for WriteMrl, but the caller is not told whether the write took
                // place.
                var writer = new MrlWriter();
                writer.Owner = this;
                writer.Value = value;
                ((Graphics.Objects.AbstractGObject)player).Component.Dispatcher.Invoke(
                    writer.WriteMrl);
            }
        }

        /// <summary>
        /// Unlike MRL, these members call the player without going through the dispatcher.
        /// </summary>
        public float Position
        {
            get => ((Graphics.Objects.GVideoPlayer)this.player).Position(true);

            set => ((Graphics.Objects.GVideoPlayer)this.player).Position(value);
        }

        public double CurrentTime
        {
            get => ((Graphics.Objects.GVideoPlayer)this.player).CurrentTime(true);
            set => ((Graphics.Objects.GVideoPlayer)this.player).CurrentTime(value);
        }

        public int TotalTime => ((Graphics.Objects.GVideoPlayer)this.player).TotalTime();

        void Graphics.Objects.ScriptObjects.IVideoPlayer.Play()
        {
            ((Graphics.Objects.AbstractGObject)player).Component.Dispatcher.Invoke(
              new System.Action(this.PlayOnDispatcher));
        }

        void Graphics.Objects.ScriptObjects.IVideoPlayer.Pause()
        {
            ((Graphics.Objects.AbstractGObject)player).Component.Dispatcher.Invoke(
              new System.Action(this.PauseOnDispatcher));
        }

        void Graphics.Objects.ScriptObjects.IVideoPlayer.Stop()
        {
            ((Graphics.Objects.AbstractGObject)player).Component
                .Dispatcher
                .Invoke(new System.Action(this.StopOnDispatcher));
        }

        private void PlayOnDispatcher()
        {
            // Only exceptions thrown before PlayAsync returns are caught here.
            try
            {
                ((Graphics.Objects.GVideoPlayer)this.player).PlayAsync();
            }
            catch (System.Exception ex)
            {
            }
        }

        private void PauseOnDispatcher()
        {
            try
            {
                ((Graphics.Objects.GVideoPlayer)this.player).Pause();
            }
            catch (System.Exception ex)
            {
            }
        }

        private void StopOnDispatcher()
        {
            try
            {
                ((Graphics.Objects.GVideoPlayer)this.player).Stop();
            }
            catch (System.Exception ex)
            {
            }
        }
    }
}
