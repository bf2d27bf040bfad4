/*
 * Two nested helpers carry MRL reads and writes onto the player's dispatcher thread. The owner
 * fills Owner and either MrlText or Value, then hands ReadMrl or WriteMrl to Dispatcher.Invoke.
 * After the call returns, the owner reads the result back from the same helper object. Exceptions
 * are caught inside both helpers, so they do not pass back through Invoke.
 */
namespace VideoPlayerScripts
{
    using System.Windows.Threading;
    using Graphics.Objects.ScriptObjects;


    internal partial class ScriptVideoPlayer
    {
        private sealed class MrlReader
        {
            public VideoPlayerScripts.ScriptVideoPlayer Owner;

            public string MrlText;

            internal void ReadMrl()
            {
                try
                {
                    Graphics.Objects.Properties.GVideoFileConfig config = ((Graphics.Objects.GVideoPlayer)this.Owner.player).MRL;

                    // If the cast or any step of this chain throws, MrlText keeps the value the
                    // caller set before Invoke.
                    this.MrlText = config.SrcFile.SourceFile.Expression;
                }
                catch (System.Exception ex)
                {
                }
            }
        }

        private sealed class MrlWriter
        {
            public VideoPlayerScripts.ScriptVideoPlayer Owner;

            public string Value;

            internal void WriteMrl()
            {
                try
                {
                    Graphics.Objects.Properties.GVideoFileConfig config = ((Graphics.Objects.GVideoPlayer)this.Owner.player).MRL;
                    // A write happens only when the current expression is non-null; otherwise the
                    // new value is dropped and SetMrl is not called.
                    if (config.SrcFile.SourceFile.Expression != null)
                    {
                        // SetMrl runs after the assignment, so it sees the new expression.
                        config.SrcFile.SourceFile.Expression = this.Value;
                        ((Graphics.Objects.GVideoPlayer)this.Owner.player).SetMrl();
                    }
                }
                catch (System.Exception ex)
                {
                }
            }
        }
    }
}
