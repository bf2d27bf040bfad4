/*
 * Keeps an ordered list of VXLItem entries belonging to one VXLDocument and gives each added item
 * a body index that packs the group Id and the item's list position into one number with Cantor
 * pairing. The document constructor compiles or loads the document's logic unit and then stores
 * the document, which Enabled, TagChanged, Subscribe and Item_CanChanging all read, so those
 * members need that constructor rather than the name-only one. Subscribe attaches or detaches
 * every item and its can-changing check, then the document's enable logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VXLEditor;
using Kernel.Logic;
using Editors;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Engine;
using System.Dynamic;

namespace VXLEngine
{
    public class VXLGroup
    {
        private IList<VXLItem> list;

        private string _name;
        private VXLDocument _doc;
        /// <summary>
        /// One static factory is shared by every group.
        /// </summary>
        private static LogicalFactory factory = new LogicalFactory();
        private int _id;

        #region Constructor
        public VXLGroup(string name)
        {
            list = new List<VXLItem>();
            this.Name = name;
        }

        public VXLGroup(VXLDocument doc)
        {
            list = new List<VXLItem>();

            //Creo el compilador logico
            ILogicalCompiler compiler = factory.CreateCompiler(true);

            //Obtengo el nombre del grupo
            string grpName = Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory);
            Name = grpName;

            //Añado la unidad logica ENABLE
            compiler.Units.Add(doc.EnableLogic);
            compiler.Name = grpName;
            compiler.Path = doc.Folder;

            //Cargo la unidad de logica compilada
            if (System.IO.File.Exists(System.IO.Path.Combine(doc.Folder, $"SmartView.CustomLogic.{doc.Name}.dll")))
                compiler.Load();
            else if (compiler.Compile(false)) //Compilo si es necesario
                compiler.Load();

            _doc = doc;
        }
        #endregion

        #region Properties

        //En este punto se debe cargar la unidad de logica del grupo
        public bool Enabled => _doc.EnableLogic?.Execute<bool>(null) ?? true;
        #endregion

        #region Publics

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public void Add(VXLItem item)
        {
            CBodyTCPIP cBody;

            list.Add(item);
            cBody = item.Item;
            // The index is fixed when the item is added, so Id must be set first; with Id 2 and
            // position 1 it is (3*4/2)+1 = 7, and a later Remove does not renumber the items that
            // remain.
            cBody.m_nIndexBody = CantorPairingIn(Id, list.IndexOf(item));
            item.Item = cBody;
        }

        public void Remove(VXLItem item)
        {
            list.Remove(item);
        }

        public void TagChanged(VXLItem item)
        {
            // Writes are skipped while the group is disabled or the document is still
            // initializing.
            if (!Enabled || _doc.Action == Actions.Initializing) return;
            item.setValueToWrite();
        }

        public void Subscribe(IEngine eng, bool activate)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].Subscribe(eng, this, activate);
                if (activate)
                {
                    list[i].Tag.Value.RegisterOnCanChanging(new CanChangingHandler(Item_CanChanging));
                }
                else
                {
                    list[i].Tag.Value.UnregisterOnCanChanging(new CanChangingHandler(Item_CanChanging));
                }
            }
            // Without enable logic only the items are subscribed.
            if (_doc.EnableLogic is null) return;
            _doc.EnableLogic.Subscribe(eng, this, 1, activate);
        }

        public bool Item_CanChanging()
        {
            // During execution changes are always allowed; otherwise a tag may change only while
            // the group is disabled.
            if (_doc.Action == Actions.Execution)
                return true;
            return !Enabled;
        }

        public void DocActionChanged(Actions action)
        {
            foreach (var item in list)
            {
                item.Action = action;
            }
        }

        public VXLItem getItem(string itemName)
        {
            return list.FirstOrDefault(i => i.ItemName == itemName);
        }

        public VXLItem getItem(int nId)
        {
            // nId is the list position, not the paired body index.
            return (nId < 0 || nId >= list.Count) ? null : list[nId];
        }


        /// <summary>
        /// Negative keys throw; for k1 = 2 and k2 = 1 the result is 7.
        /// </summary>
        public static int CantorPairingIn(int k1, int k2)
        {
            if (k1 < 0 || k2 < 0)
                throw new ArgumentException();

            return ((k1 + k2) * (k1 + k2 + 1) / 2) + k2;
        }

        public static void CantorPairingOut(int z, ref int k1, ref int k2)
        {
            // Inverts CantorPairingIn: for z = 7, w = 3 and t = 6, giving k2 = 1 and k1 = 2.
            double w = Math.Floor((Math.Sqrt(8 * z + 1) - 1) / 2);
            double t = (Math.Pow(w, 2) + w) / 2;
            double y = z - t;
            double x = w - y;
            k1 = Convert.ToInt32(x);
            k2 = Convert.ToInt32(y);
        }

        #endregion
    }
}
