/*
 * Gives the document's graphic objects their compiled logic, runs pending engine work and the
 * view's on-open logic, and supplies these objects, with their names and icons, to the logic
 * layer. CompileObjects walks user objects and groupings depth first and gives every object in the
 * tree the same docLogic. FlushPendingActions uses the actionsFlushed field so that the engine
 * helper's pending actions run at most once to completion per document. OnOpenGraphic works on the
 * first GViewElement only: it subscribes that view's on-open logical unit the first time, then
 * runs it. The overrides list graphic objects and map each one to a display name and a bitmap.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Logic;
using Kernel.Tag;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.Utils;
using System.Windows.Media.Effects;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Sets CompiledObject on obj before descending, so parents get the logic before their
        /// children. Null objects, including null children, end the branch quietly. Recursion depth
        /// equals the nesting depth of user objects and groupings.
        /// </summary>
        private void CompileObjects(IGraphicObject obj, IDocumentLogic docLogic)
        {
            if (obj == null) return;
            obj.CompiledObject = docLogic;

            GUserObject userObject = obj as GUserObject;
            if (userObject != null)
            {
                foreach (IGraphicObject child in userObject.Children)
                {
                    CompileObjects(child, docLogic);
                }
            }
            else
            {
                // Children are read from a grouping only when the object is not a GUserObject. An
                // object that is both is walked only through its user-object children.
                GGrouping grp = obj as GGrouping;
                if (grp != null)
                {
                    foreach (IGraphicObject child in grp.Children)
                    {
                        CompileObjects(child, docLogic);
                    }
                }
            }
        }

        /// <summary>
        /// Запустить на исполнение расчет для всех кэлементов
        /// </summary>
        private void FlushPendingActions()
        {
            // The flag is set only after ExecutePendingActions returns. If that call throws, the
            // flag stays false and a later call tries again.
            if (actionsFlushed) return;

            WPFHelpers.Utils.GEngineHelper.ExecutePendingActions();

            actionsFlushed = true;
        }

        /// <summary>
        /// Вызвать вычисление логики для элемента View при открытии документа
        /// </summary>
        public void OnOpenGraphic()
        {
            // Only the first GViewElement in graphicObjects is used. With none, the method returns
            // before any timer is started.
            GViewElement viewElement = graphicObjects.FirstOrDefault(x => x is GViewElement) as GViewElement;
            if (viewElement == null) return;

            try
            {
                if (viewElement.OnOpen.LogicalUnit != null) 
                {
                    // The IsSubscribed check subscribes the unit once and reuses the subscription
                    // on later opens. The logic ID comes from the view element for this unit.
                    if (!viewElement.OnOpen.LogicalUnit.IsSubscribed)
                    {
                        viewElement.OnOpen.LogicalUnit.Subscribe(engine, this, viewElement.GetLogicID(viewElement.OnOpen.LogicalUnit), true);
                    }

                    // Execute is given the unit itself as its argument.
                    viewElement.OnOpen.LogicalUnit.Execute(viewElement.OnOpen.LogicalUnit);
                }
            }
            catch (Exception e)
            {
                // Errors from subscribing or executing are logged with the document's Name and not
                // rethrown, so opening the graphic continues.
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Graphics, Name, e);
            }

            // The timer starts even when the view has no on-open logic or that logic failed.
            viewElement.StartTimer();
        }

        /// <summary>
        /// Получить список всех графических объектов с описанием
        /// </summary>
        public override IList<object> getLogicalObjects()
        {
            List<object> list = new List<object>();
            // Only IGraphicObject entries are copied. The caller gets a new list, so changing it
            // leaves graphicObjects untouched.
            list.AddRange(graphicObjects.Where(x => x is IGraphicObject).ToArray());
            return list;
        }

        /// <summary>
        /// Описание объекта
        /// </summary>
        /// <param name="logicalObject">Объек</param>
        public override string getLogicalObjectDescription(object logicalObject)
        {
            if (logicalObject is IGraphicObject)
            {
                // Graphic objects are described by the text of their Name. Any other object falls
                // back to its ToString.
                return ((IGraphicObject)logicalObject).Name.Text;
            }
            return logicalObject.ToString();
        }

        /// <summary>
        /// Получить иконку объекта
        /// </summary>
        public override BitmapImage getLogicalObjectIcon(object logicalObject)
        {
            // The type checks run in order and the first match wins. A subtype of two listed types
            // gets the image of the earlier check.
            if (logicalObject is GBarGraph)
            {
                return Res.LoadBmpPackedImage("/images/BarGraph.png", "Suite");
            }

            if (logicalObject is GScatterGraph)
            {
                return Res.LoadBmpPackedImage("/images/ScatterGraph.png", "Suite");
            }

            if(logicalObject is GPieGraph)
            {
                return Res.LoadBmpPackedImage("/images/PieGraph.png", "Suite");
            }

            if (logicalObject is GButton)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertButton.jpg", "Suite");
            }

            if (logicalObject is GSlider)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertSlider.jpg", "Suite");
            }

            if (logicalObject is GVideoPlayer)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertVideoplayer.jpg", "Suite");
            }

            if (logicalObject is GBrowser)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertBrowser.jpg", "Suite");
            }

            if (logicalObject is GCheckBox)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertCheckBox.jpg", "Suite");
            }

            if (logicalObject is GTextBox)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertEditBox.jpg", "Suite");
            }

            if (logicalObject is GComboBox)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertComboBox.jpg", "Suite");
            }
            if (logicalObject is GAlarm)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertAlarm.jpg", "Suite");
            }

            // GListBox reuses the combo box image.
            if (logicalObject is GListBox)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertComboBox.jpg", "Suite");
            }

            if (logicalObject is GRadioButton)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertRadioButton.jpg", "Suite");
            }

            if (logicalObject is GSymbol)
            {
                return Res.LoadBmpPackedImage("/images/Symbol.png", "Suite");
            }

            if (logicalObject is GMatrixGrid)
            {
                return Res.LoadBmpPackedImage("/images/GMatrixGrid.png", "Suite");
            }

            if (logicalObject is MultiTagViewer)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertMultiTagViewer.jpg", "Suite");
            }
            if (logicalObject is GBitmap)
            {
                return Res.LoadBmpPackedImage("/images/GraphicsInsertBitmap.jpg", "Suite");
            }

            // Any object that matches no check above gets the group icon. This one is loaded from
            // the Graphics resources, while all the others come from Suite.
            return Res.LoadBmpPackedImage("/Icons/groupObject.ico", "Graphics");
        }
    }
}
