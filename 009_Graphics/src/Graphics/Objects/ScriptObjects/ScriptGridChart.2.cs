using Graphics.Objects.ChartObjects;
using Kernel;

namespace Graphics.Objects.ScriptObjects
{
    /// <summary>
    /// Classe que representa uma grid de grafico aos scripts.
    /// </summary>
    public class ScriptGridChart : ScriptChart, IGridChart
    {
        #region Atributos

        /// <summary>
        /// Componente associado a grid de gráfico que o script wrapper controla.
        /// </summary>
        private GAbstractGraph gObject;

        #endregion

        #region Construtores

#if false // repeat of ScriptGridChart.cs
        /// <summary>
        /// Construtor <see cref="ScriptGridChart"/> que preenche o componente gObject com o objeto passado como parâmetro.
        /// </summary>
        public ScriptGridChart(GAbstractGraph gObject) : base(gObject)
        {
            // The wrapper keeps its own reference so the grid setters can reach Config and
            // updateGridLinesVisibility directly; the same object also goes to the base class.
            this.gObject = gObject;
        }
#endif

        #endregion

        #region Propriedades

#if false // repeat of ScriptGridChart.cs
        /// <summary>
        /// Obtém ou define um valor que indica se as linhas de grade verticais são visíveis.
        /// </summary>
        public bool ShowVerticalLines
        {
            get => gObject.Config.ShowVerticalLines.Value;
            set
            {
                // UpdatingProperties stays true while the config value changes and the grid is
                // redrawn, and is reset only after both. If updateGridLinesVisibility throws, the
                // flag is left true.
                gObject.UpdatingProperties = true;
                gObject.Config.ShowVerticalLines.Value = value;
                // Changing Config alone does not change the displayed lines; this call applies the
                // new value to the grid.
                gObject.updateGridLinesVisibility();
                gObject.UpdatingProperties = false;
            }
        }

        /// <summary>
        /// Obtém ou define um valor que indica se as linhas de grade horizontais são visíveis.
        /// </summary>
        public bool ShowHorizontalLines
        {
            get => gObject.Config.ShowHorizontalLines.Value;
            set
            {
                // Same sequence as ShowVerticalLines: raise the flag, store the value, refresh the
                // lines, lower the flag.
                gObject.UpdatingProperties = true;
                gObject.Config.ShowHorizontalLines.Value = value;
                gObject.updateGridLinesVisibility();
                gObject.UpdatingProperties = false;
            }
        }
#endif

        #endregion
    }
}
