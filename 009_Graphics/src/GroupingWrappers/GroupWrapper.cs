using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.ScriptObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GroupingWrappers
{
    /// <summary>
    /// Classe que representa um agrupamento de elementos gráficos aos scripts.
    /// </summary>
    internal class GroupWrapper : RotatableScriptBase.RotatableScriptObject, IGrouping, IAbstractGObjectRotatable, IAbstractGObject
    {
        #region Attributes

        /// <summary>
        /// Agrupamento que o script wrapper controla.
        /// </summary>
        private GGrouping grouping;

        #endregion

        #region Constructors

        /// <summary>
        /// Construtor da classe <see cref="GroupWrapper"/> que preenche seu campo <see cref="grouping"/> com o objeto passado como parâmetro.
        /// </summary>
        public GroupWrapper(GGrouping grouping) : base(grouping)
        {
            this.grouping = grouping;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Obtém ou define a largura do componente do agrupamento em pixels.
        /// </summary>
        public double Width
        {
            get
            {
                try
                {
                    // Any failure, such as a component that is not a Canvas, is swallowed and
                    // reported as 0.0. An unset Canvas Width is NaN, which is returned as is, not
                    // as 0.
                    return ((UIElement)grouping.Component).Dispatcher.Invoke(() => ((Canvas)grouping.Component).Width);
                }
                catch (Exception)
                {
                    // do nothing
                }

                return 0.0;
            }
            // The size of a grouping cannot be set from scripts; assigning only logs an error and
            // the value is discarded.
            set => Kernel.Helpers.RuntimeLogger.Log(
                             ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR,
                             Kernel.Messages.RuntimeSource.SCRIPTS,
                             ConfigSuite.Internationalization.StringTable.Description_Set_Grouping);
        }

        /// <summary>
        /// Obtém ou define a altura do componente do agrupamento em pixels.
        /// </summary>
        public double Height
        {
            get
            {
                try
                {
                    // Same rule as Width: a failed read yields 0.0, and an unset Height comes back
                    // as NaN.
                    return ((UIElement)grouping.Component).Dispatcher.Invoke(() => ((Canvas)grouping.Component).Height);
                }
                catch (Exception)
                {
                    // do nothing
                }

                return 0.0;
            }
            // Like Width, setting Height only logs an error and changes nothing.
            set => Kernel.Helpers.RuntimeLogger.Log(
                             ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR,
                             Kernel.Messages.RuntimeSource.SCRIPTS,
                             ConfigSuite.Internationalization.StringTable.Description_Set_Grouping);
        }

        /// <summary>
        /// Obtém a lista de elementos do agrupamento.
        /// </summary>
        public List<IAbstractGObject> Children
        {
            get
            {
                // A new list is built on every read, so scripts adding or removing items change
                // only their copy, never the grouping's members.
                List<IAbstractGObject> temp = new List<IAbstractGObject>();

                foreach (IGraphicObject child in grouping.Children)
                {
                    // Each member is handed out as its script wrapper, not as the raw graphic
                    // object.
                    temp.Add(child.getScriptWrapperObject());
                }

                return temp;
            }
        }

        /// <summary>
        /// Obtém ou define um valor que indica se os objetos internos devem ser habilitados para interação.
        /// </summary>
        public override bool IsEnabled
        {
            // Reading uses the base value, while writing applies the value straight to the WPF
            // elements, so the two paths differ.
            get => base.IsEnabled;
            set
            {
                ((UIElement)grouping.Component).Dispatcher.Invoke(() =>
                {
                    // The work runs through the component's Dispatcher because WPF elements may
                    // only be touched on their own thread; Invoke blocks the script until it
                    // finishes.
                    try
                    {
                        // Configura o agrupamento para se tornar habilitado ou desabilitado
                        ((UIElement)grouping.Component).IsEnabled = value;

                        // Members are set one by one. If one cast fails, the exception is
                        // swallowed and the members after it keep their old state.
                        foreach (IGraphicObject child in grouping.Children)
                        {
                            ((UIElement)child.Component).IsEnabled = value;
                        }
                    }
                    catch (Exception)
                    {
                        //do not trata exception
                    }
                });
            }
        }

        /// <summary>
        /// Obtém ou define um valor que indica se o próprio objeto e objetos internos devem ser visíveis.
        /// </summary>
        public override bool IsVisible
        {
            // Hidden and Collapsed both read as not visible; the setter only ever uses Collapsed,
            // so hidden elements take no layout space.
            get => ((UIElement)grouping.Component).Dispatcher.Invoke(() => ((UIElement)grouping.Component).Visibility == Visibility.Visible);
            set
            {
                ((UIElement)grouping.Component).Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // The group is changed before its members, and any failure stops the loop
                        // with no error shown to the script.
                        if (value)
                        {
                            // Configura o objeto para se tornar visível
                            ((UIElement)grouping.Component).Visibility = Visibility.Visible;

                            // Condiciona os filhos a ficarem visíveis
                            foreach (IGraphicObject child in grouping.Children)
                                ((UIElement)child.Component).Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // Configura o objeto para se tornar invisível
                            ((UIElement)grouping.Component).Visibility = Visibility.Collapsed;

                            // Condiciona os filhos a ficarem invisiveis
                            foreach (IGraphicObject child in grouping.Children)
                                ((UIElement)child.Component).Visibility = Visibility.Collapsed;
                        }
                    }
                    catch (Exception)
                    {
                        //do not trata exception
                    }
                });
            }
        }

        #endregion
    }
}
