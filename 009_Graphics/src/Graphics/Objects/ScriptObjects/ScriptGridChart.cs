using Graphics.Objects.ChartObjects;

namespace Graphics.Objects.ScriptObjects
{
    /// <summary>
    /// Class <c>ScriptGridChart</c> contains all extra properties defined in <c>IGridChart</c> 
    /// Use this class  in scripts as wrapper for the GGrid class
    /// </summary>
    public class ScriptGridChart : ScriptChart, IGridChart
    {
        private readonly GAbstractGraph _obj;

        /// <summary>
        /// Instantiate a new wrapper around the matching chart object
        /// </summary>
        /// <param name="gObject">Object to be wrapped</param>
        public ScriptGridChart(GAbstractGraph gObject) : base(gObject)
        {
            _obj = gObject;
        }


        public bool ShowVerticalLines
        {
            get => _obj.Config.ShowVerticalLines.Value;
            set
            {
                // The flag is raised only around the config write and lowered before the refresh,
                // so the grid update below runs with UpdatingProperties false.
                _obj.UpdatingProperties = true;
                _obj.Config.ShowVerticalLines.Value = value;
                _obj.UpdatingProperties = false;

                // Grid visibility is recomputed from the config, so the new value must be stored
                // before this call.
                _obj.updateGridLinesVisibility();
            }
        }

        public bool ShowHorizontalLines
        {
            get => _obj.Config.ShowHorizontalLines.Value;
            set
            {
                _obj.UpdatingProperties = true;
                _obj.Config.ShowHorizontalLines.Value = value;
                _obj.UpdatingProperties = false;

                // Same order as the vertical setter: store the value, clear the flag, then
                // refresh.
                _obj.updateGridLinesVisibility();
            }
        }
    }
}
