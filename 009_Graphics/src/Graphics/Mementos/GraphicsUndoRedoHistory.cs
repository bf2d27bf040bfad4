/*
 * Groups several graphics edits into one compound memento: BeginCompoundDo opens a
 * GraphicsCompoundMemento in the inherited tempMemento field, and EndCompoundDo passes it to
 * base._Do if it holds entries, then clears it. While CanCleanTempMemento is false, EndCompoundDo
 * leaves it open so later edits join the same compound.
 */
using Memento;

namespace Graphics.Mementos
{
    /// <summary>
    /// 图形编辑操作备忘录管理器
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class GraphicsUndoRedoHistory<T> : UndoRedoHistory<T>
    {
        /// <summary>
        /// 为true时，EndCompoundDo时，执行tempMemento
        /// </summary>
        public bool CanCleanTempMemento = true;

        public GraphicsUndoRedoHistory(T subject) : base(subject)
        {
        }

        /// <summary>
        /// 显示调用，是用于兼容做显示的后期调
        /// </summary>
        public override void BeginCompoundDo()
        {
            // A repeated Begin keeps the compound already open.
            if (tempMemento == null)
            {
                tempMemento = new GraphicsCompoundMemento<T>(); //新建对象
            }
        }

        /// <summary>
        /// 显示调用，对临时对象进行处理， 
        /// 程序没有进入过beginCompoundDo方法则不允许调用该方法
        /// canCleanTempMemento为false时保留临时对象；否则数据数量大于0条时将数据处理后放入实例，并遗弃临时对象
        /// </summary>
        public override void EndCompoundDo()
        {
            bool createNewMemento = true; //创建新的对象
            // End without an open compound does nothing.
            if (tempMemento == null)
            {
                return;
            }
            if (!CanCleanTempMemento)
            {
                createNewMemento = false;
            }
            else if (tempMemento.Size > 0)
            {
                // An empty compound never reaches _Do and is just discarded below.
                base._Do(tempMemento);
            }

            if (createNewMemento)
            {
                tempMemento = null;
            }
        }
    }
}
