/*
 * Turns the program's argument array into a read-only LaunchOptions value that holds three
 * settings: an enabled switch, a run-all switch and an optional style name. A single pass in Parse
 * gathers these into locals, then one constructor call stores them, and the accessors return them
 * unchanged. The App partial also declares a static slot for a string-returning delegate and two
 * structs of public fields with no behaviour of their own.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Launch.Options;
using Ookii.Dialogs.Wpf;
using System.Windows.Interop;
using Kernel;

namespace Suite
{
    public partial class App : Application
    {
        private static class Providers { public static Func<String> LabelProvider; }

        private struct Bounds
        {
            public int left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        private struct AppBarData
        {
            public int Flags;
            public IntPtr Handle;
            public int Width;
            public int Height;
            public Bounds Bounds;
            public IntPtr ParentHandle;
        }
    }
}

namespace Launch.Options
{
    internal readonly struct LaunchOptions
    {
        public static readonly LaunchOptions Disabled;

        private readonly bool enabled;
        private readonly Boolean runAll;
        private readonly String styleName;

        public LaunchOptions(Boolean enabled, Boolean runAll, String styleName)
        {
            this.enabled = enabled;
            this.runAll = runAll;
            this.styleName = styleName;
        }
        public Boolean Enabled { get { return enabled; } }
        public Boolean GetRunAll() { return runAll; }

        public String GetStyleName() { return styleName; }

        public static LaunchOptions Parse(String[] args)
        {
            Boolean enabled;
            Boolean runAll;
            String styleName;
            enabled = false;
            runAll = false;
            styleName = null;

            if (args == null || args.Length == 0)
                return Disabled;

            for (int index = 0; index < args.Length; index++)
            {
                String arg = args[index];

                // Null, empty or whitespace entries are skipped, so they can never become the
                // style name.
                if (String.IsNullOrWhiteSpace(arg))
                    continue;

                if (String.Equals(arg, "--dialog-style-smoke", StringComparison.OrdinalIgnoreCase))
                {
                    enabled = true;
                    continue;
                }

                // The run-all flag also turns on enabled, so it works without the smoke flag being
                // passed too.
                if (String.Equals(arg, "--dialog-style-runall", StringComparison.OrdinalIgnoreCase))
                {
                    enabled = true;
                    runAll = true;
                    continue;
                }

                if (!arg.StartsWith("--", StringComparison.Ordinal))
                {
                    // Only the first usable name is kept. A style name given without either flag
                    // is still stored, while enabled stays false.
                    if (String.IsNullOrWhiteSpace(styleName))
                        styleName = arg;
                    continue;
                }
            }

            return new LaunchOptions(enabled, runAll, styleName);
        }

        /// <summary>
        /// Sets Disabled to the all-off value with no style name before any static member, Parse
        /// included, is used.
        /// </summary>
        static LaunchOptions()
        {
            Disabled = new LaunchOptions(false, false, null);
        }
    }
}
