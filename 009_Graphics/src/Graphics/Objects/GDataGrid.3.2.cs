using ConfigSuite;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;

namespace Graphics.Objects
{
    public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler
    {
        #region IGObject methods
#if false // repeat of GDataGrid.3.cs, GDataGrid.4.cs
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();
            // During validation no handlers are registered, so the properties stay unobserved.
            if (LogicalCompiler.ValidatingApplication)
                return false;

            dataGridConfig.SetNotificationChanges(true);
            ((AbstractPropertyContainer)dataGridConfig).RegisterOnPropertyChanged(ProcessPropertyChanged);
            dataGridConfig.RegisterGetScreenTag(GetScreenTags);

            headerFont.RegisterOnPropertyChanged(ProcessPropertyChanged);
            cellFont.RegisterOnPropertyChanged(ProcessPropertyChanged);
            // These property objects may be null, while the two fonts are always registered
            // without a check.
            if (headerTextAlignment != null)
                headerTextAlignment.RegisterOnPropertyChanged(ProcessPropertyChanged);
            if (cellTextAlignment != null)
                cellTextAlignment.RegisterOnPropertyChanged(ProcessPropertyChanged);
            if (textWrapping != null)
                textWrapping.RegisterOnPropertyChanged(ProcessPropertyChanged);
            if (headerWrapping != null)
                headerWrapping.RegisterOnPropertyChanged(ProcessPropertyChanged);
            if (headerHeight != null)
                headerHeight.RegisterOnPropertyChanged(ProcessPropertyChanged);
            if (cellHeight != null)
                cellHeight.RegisterOnPropertyChanged(ProcessPropertyChanged);
            if (loadDataBackground != null)
                loadDataBackground.RegisterOnPropertyChanged(ProcessPropertyChanged);

            // Past this point only editor-time change handlers are added. At runtime, during
            // validation or when already subscribed, only the change notifications above are
            // needed.
            if (IsSubscribed || Program.IsRuntime || LogicalCompiler.ValidatingApplication)
                return false;

            ((AbstractPropertyContainer)dataGridConfig).RegisterOnPropertyChanging(ProcessPropertyChanging);
            headerFont.RegisterOnPropertyChanging(ProcessPropertyChanging);
            cellFont.RegisterOnPropertyChanging(ProcessPropertyChanging);
            if (headerTextAlignment != null)
                headerTextAlignment.RegisterOnPropertyChanging(ProcessPropertyChanging);
            if (cellTextAlignment != null)
                cellTextAlignment.RegisterOnPropertyChanging(ProcessPropertyChanging);
            if (textWrapping != null)
                textWrapping.RegisterOnPropertyChanging(ProcessPropertyChanging);
            if (headerWrapping != null)
                headerWrapping.RegisterOnPropertyChanging(ProcessPropertyChanging);
            if (headerHeight != null)
                headerHeight.RegisterOnPropertyChanging(ProcessPropertyChanging);
            if (cellHeight != null)
                cellHeight.RegisterOnPropertyChanging(ProcessPropertyChanging);
            if (loadDataBackground != null)
                loadDataBackground.RegisterOnPropertyChanging(ProcessPropertyChanging);

            // The result is false on every path.
            return false;
        }

        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);
            // The fonts can hold their own logic, so their units are added to the grid's list.
            headerFont.GetLogics(units);
            cellFont.GetLogics(units);
        }

        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();
            Refresh();
        }

        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();
            // Each start restores the configured initial filter and sort, dropping any changes a
            // user made at runtime.
            Config.Filter = Config.InitialFilter;
            Config.OrderBy = Config.InitialOrderBy;
        }
#endif

        #endregion
        private void ParseTagBindings(string expression, IEngine engine, bool subscribe)
        {
            // An empty or null expression subscribes nothing.
            if (string.IsNullOrEmpty(expression))
            {
                return;
            }
            // '@' and '#' are separators too, so a name ends where the next marker begins.
            char[] separator = new char[]
            {
                ' ',
                '\n',
                '\r',
                '`',
                '~',
                '!',
                '@',
                '#',
                '$',
                '%',
                '^',
                '&',
                '*',
                '(',
                ')',
                '-',
                '+',
                '=',
                '{',
                '}',
                ';',
                '\'',
                '"',
                ',',
                '/',
                '\\',
                '|'
            };
            int index = expression.IndexOf('@');
            while (index != -1)
            {
                // Scanning starts after the marker, so the name runs up to the next separator or
                // the end of the text. "@A+B" gives the name "A"; a lone "@" at the end gives an
                // empty name.
                int end = expression.IndexOfAny(separator, index + 1);
                if (end == -1)
                    end = expression.Length;
                string tagName = expression.Substring(index + 1, end - index - 1);
                SubscribeTag(engine, subscribe, this, tagName);
                // Resuming at the separator instead of past it lets a separator that is itself '@'
                // start the next name, as in "@A@B".
                index = end;
                index = expression.IndexOf('@', index);
            }
            // Names after '#' are screen-local and go through the grid configuration to find the
            // tag; names after '@' are subscribed as written.
            index = expression.IndexOf('#');
            while (index != -1)
            {
                int end = expression.IndexOfAny(separator, index + 1);
                if (end == -1)
                    end = expression.Length;
                string name = expression.Substring(index + 1, end - index - 1);
                string screenTag = Config.GetScreenTag(name, false);
                SubscribeTag(engine, subscribe, this, screenTag);
                index = end;
                index = expression.IndexOf('#', index);
            }
        }
    }
}
