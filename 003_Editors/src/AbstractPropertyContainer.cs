using System;
using System.Xaml;
using System.Windows.Controls;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Kernel;
using Kernel.Logic;
using Kernel.Helpers;
using Kernel.Engine;
using System.Windows.Documents;

namespace Editors
{
    /// <summary>
    /// Abstract class that is basic for Editor Object.
    /// provides facility to save load and clone its property from xml.
    /// handles and execute logics linked to it.
    /// </summary>
    [DataContract(Name = "AbstractPropertyContainer", Namespace = "Editors")]
    public partial class AbstractPropertyContainer : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, WPFHelpers.Guide.IGuide
    {
        private IList<ILogicalUnit> list;
        private IList<ILogicalExpr> exprList;
        private bool execExprOnConnect;
        private bool issubscribed;
        private List<object> items = null;

        /// <summary>
        /// Html Dictionary keys file extention
        /// The file containt the list of the ids
        /// that relative the rectangles within the image
        /// The evaluation is by the file index
        /// e.g. 'Index.234.dicKeys' relate to 'Index.234.dicValue'
        /// </summary>
        public const string htmlDictionaryKeysSufix = ".dicKeys";

        /// <summary>
        /// Html Dictionary values file extention
        /// The file containt the list of rectangles within the image
        /// The evaluation is by the file index
        /// e.g. 'Index.234.dicKeys' relate to 'Index.234.dicValue'
        /// </summary>
        public const string htmlDictionaryValuesSufix = ".dicValues";

        /// <summary>
        /// Removes all logicalunits and expressions from its containers
        /// </summary>
        protected void ClearLogic()
        {
            // Both lists may still be null if nothing was ever added, so each is checked
            // separately.
            if (this.list != null)
            {
                this.list.Clear();
            }

            if (this.exprList != null)
            {
                this.exprList.Clear();
            }
        }

        /// <summary>
        /// Gets list containg visible properties to be shown in a property grid.
        /// </summary>
        [BrowsableAttribute(false)]
        [HideProperty]
        public IList<object> Items
        {
            get
            {
                // The list is built once, on first access, and cached. Properties that change
                // afterwards are not picked up until the cache is reset.
                if (this.items == null)
                {
                    this.items = new List<object>();
                    this.items.AddRange(PropertyWrapper.CreateItemsList(this));
                }

                return this.items;
            }
        }

        /// <summary>
        /// Placeholder for command that show the config window of the object.
        /// </summary>
        /// <param name="sender">Sender Object.</param>
        /// <param name="e">Event Arguments.</param>
        public virtual void Config(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether this object is subscribed to logic engines.
        /// </summary>
        [BrowsableAttribute(false)]
        [HideProperty]
        public bool IsSubscribed
        {
            get
            {
                return this.issubscribed;
            }

            set
            {
                this.issubscribed = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the logic expressions are to be executed first on subscription.
        /// </summary>
        [BrowsableAttribute(false)]
        [HideProperty]
        public bool ExecuteExprOnSubscribe
        {
            get
            {
                return this.execExprOnConnect;
            }

            set
            {
                this.execExprOnConnect = value;
            }
        }

        /// <summary>
        /// Attaches all logicalUnits to logic engines.
        /// </summary>
        /// <param name="activate">logical unit are subscribed (true) or unsubscribed(false).</param>
        public virtual void Subscribe(IEngine e, bool activate)
        {
            // The flag is set before any expression or unit is attached, so an expression that
            // executes during subscription already sees the new state.
            this.IsSubscribed = activate;

            if (exprList != null)
            {
                int count = exprList.Count;
                for (int i = 0; i < count; i++)
                {
                    // Each expression is told its index in exprList, so a later Handler(id) call
                    // with that index runs the same expression. Reordering or removing entries
                    // while subscribed shifts these indexes.
                    this.exprList[i].Subscribe(e, this, i, activate);

                    // On unsubscribe, expressions are only detached and never executed.
                    if (!activate)
                    {
                        continue;
                    }

                    if (this.ExecuteExprOnSubscribe)
                    {
                        this.exprList[i].Execute(null);
                    }
                    else if (!this.exprList[i].HasScreenTagExpression && !(this is IMtvItem))
                    {
                        this.exprList[i].Execute(null);
                    }
                }
            }

            // Expressions were handled above even when no units exist. Normally that cannot
            // happen, because AddExpr always adds to list as well.
            if (list == null)
            {
                return;
            }

            // Logical units are not attached to an engine named "Graphics" on subscribe, but they
            // are still detached from it on unsubscribe. Expressions were already handled above,
            // so they do attach to that engine.
            if (activate && e.EngineName.Equals("Graphics"))
            {
                return;
            }

            int c = list.Count;
            for (int i = 0; i < c; i++)
            {
                // Units are subscribed by their index in list, which is the same index GetLogicID
                // returns. Because AddExpr also puts each expression in list, an expression's
                // index here can differ from its index in exprList.
                list[i].Subscribe(e, this, i, activate);
            }
        }

        /// <summary>
        /// Executes after deserialization to initialize fields that are non-serializable or are not to be serialized.
        /// </summary>
        /// <param name="c">Streaming Context.</param>
        [OnDeserialized]
        private void SetupLogicList(StreamingContext c)
        {
            // Runs after deserialization, so a loaded object executes its expressions as soon as
            // it is first subscribed, whatever the flag held before saving.
            this.ExecuteExprOnSubscribe = true;
        }

        /// <summary>
        /// Adds a logical unit.
        /// </summary>
        /// <param name="unit">logical unit that is to be added to its own list.</param>
        public void AddUnit(ILogicalUnit unit)
        {
            if (unit == null)
            {
                return;
            }

            if (this.list == null)
            {
                this.list = new List<ILogicalUnit>();
            }

            // Duplicates are ignored, so adding the same unit twice leaves one entry and keeps
            // indexes stable.
            if (!this.list.Contains(unit))
            {
                this.list.Add(unit);
            }
        }

        /// <summary>
        /// Removes a logical unit.
        /// </summary>
        /// <param name="unit">logical unit that is to be removed from its list.</param>
        public void RemoveUnit(ILogicalUnit unit)
        {
            if (unit == null)
            {
                return;
            }

            // Removing a unit that was never added, or removing from an empty container, does
            // nothing.
            if (this.list == null || !this.list.Contains(unit))
            {
                return;
            }

            this.list.Remove(unit);
        }

        /// <summary>
        /// Adds an expression.
        /// </summary>
        /// <param name="expr">expression that is to be added to its own list.</param>
        public void AddExpr(ILogicalExpr expr)
        {
            if (expr == null)
            {
                return;
            }

            // Every expression is also kept as a logical unit, so GetLogics and GetLogicID include
            // it. RemoveExpr removes it from both lists.
            this.AddUnit(expr);

            if (this.exprList == null)
            {
                this.exprList = new List<ILogicalExpr>();
            }

            if (!this.exprList.Contains(expr))
            {
                this.exprList.Add(expr);
            }
        }

        /// <summary>
        /// Removes an expression.
        /// </summary>
        /// <param name="expr">expression that is to be removed from its list.</param>
        public void RemoveExpr(ILogicalExpr expr)
        {
            // A null expression or an unknown expression leaves both lists unchanged.
            if (this.exprList != null)
            {
                if (this.exprList.Contains(expr))
                {
                    this.exprList.Remove(expr);
                }
            }

            if (this.list != null)
            {
                if (this.list.Contains(expr))
                {
                    this.list.Remove(expr);
                }
            }
        }

        /// <summary>
        /// Puts all units connected to this object in a list.
        /// </summary>
        /// <param name="units">List to put the units in.</param>
        public virtual void GetLogics(IList<ILogicalUnit> units)
        {
            if (list == null)
            {
                return;
            }

            foreach (ILogicalUnit unit in this.list)
            {
                // Units already in the caller's list are skipped, so one unit shared by several
                // objects is collected only once.
                if (!units.Contains(unit))
                {
                    units.Add(unit);
                }
            }
        }

        /// <summary>
        /// Gets ID of a logical unit in its containing list, for a given logical unit.
        /// </summary>
        /// <param name="unit">given logical unit.</param>
        /// <returns>Index of the unit in its internal list.</returns>
        public int GetLogicID(ILogicalUnit unit)
        {
            if (list != null)
            {
                if (list.Count != 0)
                {
                    if (this.list.Contains(unit))
                    {
                        return this.list.IndexOf(unit);
                    }
                }
            }

            // -1 means the unit is not attached to this object, or no units exist yet.
            return -1;
        }

        /// <summary>
        /// Executes the logical expressions in its list providing given id to the callback method.
        /// </summary>
        /// <param name="id">Index to execute.</param>
        public virtual void Handler(int id)
        {
            // Ids outside 0..exprList.Count-1, or any id when no expression was added, are ignored
            // silently. For example, with 3 expressions only ids 0, 1 and 2 execute.
            if (id < 0)
            {
                return;
            }

            if (this.exprList == null)
            {
                return;
            }

            if (id > this.exprList.Count - 1)
            {
                return;
            }

            this.exprList[id].Execute(null);
        }

        /// <summary>
        /// Event triggered when any object's property changes.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Event triggered when any object's property is about to change.
        /// </summary>
        private PropertyChangingEventHandler _propertyChanging;

        /// <summary>
        /// Flag denoting change is caused by an undo.
        /// </summary>
        protected bool m_bInUndoRedo;

        /// <summary>
        /// Flag denoting object is already changed;
        /// </summary>
        protected bool m_bChanged;

        /// <summary>
        /// Flag denoting object is disposed.
        /// </summary>
        protected bool _disposed;

        /// <summary>
        /// Gets Help Suite index to get html page.
        /// </summary>
        /// <returns>html page associated with the object.</returns>
        public virtual string getIndex()
        {
             // Derived items override this to point to their own help page; this default is used
             // otherwise.
             return "HelpSuite";
        }

#region IDispose

        /// <summary>
        /// Undemanding instance of AbstractPropertyContainer for temporary generic manupulation
        /// </summary>
        private static AbstractPropertyContainer undemanding;

#endregion
    }
}
