using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// An image cell of a multi-tag viewer column: declared nowhere in the first commit, written from its
    /// callers. It shows its image file, or, when its images are dynamic, the image whose value matches
    /// the row's value of its expression.
    /// </summary>
    [DataContract(Name = "GItemImage", Namespace = "Graphics.Objects.ItemObjects")]
    public class GItemImage : AbstractItemGraphicObject
    {
        [DataMember(Name = "DynamicImages")]
        private GDynamicItemImage dynamicImages;

        private Image image;

        public GItemImage()
        {
            dynamicImages = new GDynamicItemImage();
        }

        [OnDeserialized]
        private void OnImageDeserialized(StreamingContext context)
        {
            if (dynamicImages == null) dynamicImages = new GDynamicItemImage();
        }

        public GDynamicItemImage DynamicImages
        {
            get { return dynamicImages; }
            set { SetChanging("DynamicImages"); dynamicImages = value; SetChanged("DynamicImages"); }
        }

        /// <summary>
        /// The image file shown when the images are not dynamic.
        /// </summary>
        [Browsable(false)]
        public GBrowser SrcFile
        {
            get { return dynamicImages.SrcFile; }
        }

        [Browsable(false)]
        public override FrameworkElement Component
        {
            get { return image ??= new Image(); }
        }

        [Browsable(false)]
        public override string ObjectType
        {
            get { return StringTable.ItemObject_Image; }
        }

        protected override IEnumerable<GExpr> GetExpressions()
        {
            if (dynamicImages?.DynamicExpression != null) yield return dynamicImages.DynamicExpression;
        }

        public override object Clone()
        {
            GItemImage clone = (GItemImage)base.Clone();
            clone.dynamicImages = dynamicImages?.Clone() as GDynamicItemImage;
            clone.image = null;
            return clone;
        }
    }
}
