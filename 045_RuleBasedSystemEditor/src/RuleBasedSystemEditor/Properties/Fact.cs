/*
 * Describes one rule-system fact: its name, an enabled flag, a description and a Type that says
 * where its values come from. That source is a database table, a CSV file or a runtime tag.
 * GetValues dispatches on Type and returns rows of values: it reads the table, reads the CSV file
 * and drops an empty column, or walks tags through GetTagValues. Each setter raises
 * PropertyChanging and then PropertyChanged when the value differs. Clone and Copy move every
 * persisted setting between instances. The Register and Unregister methods keep at most one
 * subscription per handler method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Documents;

using Kernel;
using Kernel.Helpers;

namespace RuleBasedSystemEditor.Properties
{
    /// <summary>
    /// The contract name, namespace and each DataMember name form the serialized shape, so renaming
    /// any of them stops saved configurations from mapping back onto these fields.
    /// </summary>
    [DataContract(Name = "Fact", Namespace = "RuleBasedSystemEditor.Properties")]
    public class Fact : IFact, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Persisted fact name; originalName keeps a snapshot of it so a rename can be detected.
        /// </summary>
        [DataMember(Name="Name")]
        string name;
        

        /// <summary>
        /// DataContract deserialization runs no field initializers or constructor, so a stream
        /// without an Enabled entry leaves this false, not true.
        /// </summary>
        [DataMember(Name="Enabled")]
        bool enabled=true;
        [DataMember(Name="Description")]
        string description;
        /// <summary>
        /// GetValues recognizes only the exact, case-sensitive values "Database", "CSV" and "Tag".
        /// </summary>
        [DataMember(Name="Type")]
        string type;

        [DataMember(Name = "ClassCode")]
        string classCode;

        /// <summary>
        /// Informations sur les colonnes qui vont être liées au tag ou qui vont être importé de la BDD
        /// </summary>
        [DataMember(Name="ColumnsInfo")]
        List<Kernel.RuleBasedSystem.ColumnInfo> columnInfos = new List<Kernel.RuleBasedSystem.ColumnInfo>();

        /// <summary>
        /// Le nom du tag quand il est renommé
        /// </summary>
        string originalName = "";

        /// <summary>
        /// L'element de configuration de la connection a la base de donnée utilisé pour importé le fichier
        /// </summary>
        [DataMember(Name="DbConnectionItem")]
        string dbConnectionItem;
        
        /// <summary>
        /// Le nom de la table a base de donnée
        /// </summary>
        [DataMember(Name="DbTable")]
        string dbTable;

        /// <summary>
        /// Le chemin relatif ou absolu
        /// </summary>
        [DataMember(Name="CsvRelativePath")]
        bool csvRelativePath = true;


        
        /// <summary>
        /// Le chemin du csv
        /// </summary>
        [DataMember(Name="CsvPath")]
        string csvPath;

        /// <summary>
        /// Le separateur utilisé dans le fichier csv
        /// </summary>
        [DataMember(Name="CsvSeparator")]
        string csvSeparator;

        /// <summary>
        /// Name of a runtime tag, resolved through TagManager each time GetValues runs with Type
        /// "Tag".
        /// </summary>
        [DataMember(Name="Tag")]
        string tag;

        /// <summary>
        /// Has no initializer, so it may be null; Clone and Copy copy it into a new dictionary, or
        /// leave null as null.
        /// </summary>
        [DataMember(Name="TagDataTypeClass")]
        Dictionary<string, string> tagDataTypeClass;

        /// <summary>
        /// Guard flags for Dispose: once disposed is set, later calls do nothing.
        /// </summary>
        private bool disposed;
        private bool disposeSuppressed;

        /// <summary>
        /// The base is object, so this returns the type's full name, not the fact's Name.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Le nom de la valeur et donc sa variable associée
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Every setter follows this pattern: an equal value raises nothing; otherwise
                // PropertyChanging fires, then the field is set, then PropertyChanged fires.
                // PropertyChanging always carries "Fact" as the property name, while
                // PropertyChanged carries the real property name.
                if (name != value)
                {
                    SetChanging("Fact");
                    name = value;
                    SetChanged("Name");
                }
            }
        }

        /// <summary>
        /// Est ce que cette valeur doit etre évaluée ou non ?
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value){
                    SetChanging("Fact");
                    enabled = value;
                    SetChanged("Enabled");
                }
            }
        }


        


        /// <summary>
        /// Une descriptionn rapide
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    SetChanging("Fact");
                    description = value;
                    SetChanged("Description");
                }
            }
        }


        /// <summary>
        /// Le type de donnée : Database, CSV, Tag
        /// </summary>
        public string Type
        {
            get { return type; }
            set
            {
                if (type != value)
                {
                    SetChanging("Fact");
                    type = value;
                    SetChanged("Type");
                }
            }
        }


        /// <summary>
        /// Same change-notification pattern as Name, with "ClassCode" reported in PropertyChanged.
        /// </summary>
        public string ClassCode
        {
            get { return classCode; }
            set
            {
                if (classCode != value)
                {
                    SetChanging("Fact");
                    classCode = value;
                    SetChanged("ClassCode");
                }
            }
        }


        /// <summary>
        /// Informations sur les colonnes qui vont être liées au tag ou qui vont être importé de la BDD
        /// </summary>
        public List<Kernel.RuleBasedSystem.ColumnInfo> ColumnInfos
        {
            get { return columnInfos; }
            // Unlike the scalar properties, this setter raises no events and accepts null.
            set
            {
                columnInfos = value;
            }
        }

        

        /// <summary>
        /// Le nom original
        /// </summary>
        public string OriginalName
        {
            // Read-only; it changes only through ResetOriginalName, so a caller can compare it
            // with Name to see whether the fact was renamed since the last reset.
            get { return originalName; }
        }

        /// <summary>
        /// Information sur la connection à la base de donnée
        /// </summary>
        public string DbConnectionItem
        {
            get { return dbConnectionItem; }
            set
            {
                if (dbConnectionItem != value)
                {
                    SetChanging("Fact");
                    dbConnectionItem = value;
                    SetChanged("DbConnectionItem");
                }
            }
        }


        /// <summary>
        /// Le nom de la table a base de donnée
        /// </summary>
        public string DbTable
        {
            get { return dbTable; }
            set
            {
                if (dbTable != value)
                {
                    SetChanging("Fact");
                    dbTable = value;
                    SetChanged("DbTable");
                }
            }
        }

        /// <summary>
        /// Le chemin relatif ou absolu
        /// </summary>
        public bool CsvRelativePath
        {
            get { return csvRelativePath; }
            set
            {
                if (csvRelativePath != value)
                {
                    SetChanging("Fact");
                    csvRelativePath = value;
                    SetChanged("CsvRelativePath");
                }
            }
        }
        
        /// <summary>
        /// Le path du csv utilisé
        /// </summary>
        public string CsvPath
        {
            get { return csvPath; }
            set
            {
                if (csvPath != value)
                {
                    SetChanging("Fact");
                    csvPath = value;
                    SetChanged("CsvPath");
                }
            }
        }



        public string CsvSeparator
        {
            get { return csvSeparator; }
            set
            {
                if (csvSeparator != value)
                {
                    SetChanging("Fact");
                    csvSeparator = value;
                    SetChanged("CsvSeparator");
                }
            }
        }

        public string Tag
        {
            get { return tag; }
            set
            {
                if (tag != value)
                {
                    SetChanging("Fact");
                    tag = value;
                    SetChanged("Tag");
                }
            }
        }

        /// <summary>
        /// The setter raises no events and stores the given dictionary itself, not a copy.
        /// </summary>
        public Dictionary<string, string> TagDataTypeClass
        {
            get
            { return tagDataTypeClass; }
            set
            {
                tagDataTypeClass = value;
            }
        }

        /// <summary>
        /// Obtient les valeurs d'un tag en fonction de son nom
        /// </summary>
        /// <param name="tagName"></param>
        public List<List<object>> GetTagValues(string tagName)
        {

            // The lookup may return null; the other overload turns that into an empty list.
            Kernel.Tag.ITypeString tag = Kernel.Tag.TagManager.GetRuntimeTagFromTagName(tagName);

            return GetTagValues(tag);
        }

        /// <summary>
        /// Obtient les valeurs d'un tag
        /// </summary>
        /// <param name="tag"></param>
        public List<List<object>> GetTagValues(Kernel.Tag.ITypeString tag)
        {
            List<List<object>> val = new List<List<object>>();

            // A null or dummy tag yields an empty list rather than an exception.
            if (tag != null &&
                !Kernel.Tag.TagManager.IsDummyTag(tag))
            {
                // The order of these tests matters: an object that is both an ITag and a vector is
                // treated as a single tag.
                if (tag is Kernel.Tag.ITag)
                {
                    // A single tag gives one row of four values: its partial path, its value, its
                    // quality as an int and its timestamp.
                    List<object> curVal = new List<object>() {
                Kernel.Helpers.Paths.GetParcialPath(((Kernel.Tag.ITag)tag).Name.ValueString),
                ((Kernel.Tag.ITag)tag).Value.Value,
                ((Kernel.Tag.ITag)tag).Quality.ValueInt,
                ((Kernel.Tag.ITag)tag).Timestamp.ValueDateTime};

                    val.Add(curVal);
                }
                else if (tag is Kernel.Tag.AbstractVector)
                {
                    // A vector is flattened recursively. For example, a vector of two ITags gives
                    // two rows of four values each, and empty sub-results add nothing.
                    foreach (Kernel.Tag.AbstractTypeString subTag in ((Kernel.Tag.AbstractVector)tag).GetTags())
                    {
                        List<List<object>> curTag = GetTagValues(subTag);

                        if (curTag.Count > 0)
                            val.AddRange(curTag);
                    }
                }
                else if (tag is Kernel.Tag.TagManager)
                {
                    // Unlike a vector, a TagManager merges all its sub-results into one row. For
                    // example, two ITags give a single row of eight values.
                    IList<object> gloOfTags = ((Kernel.Tag.TagManager)tag).Tags;

                    List<object> curVal = new List<object>();

                    foreach (object subVal in gloOfTags)
                    {
                        // Entries that are not ITypeString are skipped silently.
                        if (subVal is Kernel.Tag.ITypeString)
                        {
                            foreach (List<object> subCurVal in GetTagValues((Kernel.Tag.ITypeString)subVal))
                            {
                                foreach (object cur in subCurVal)
                                {
                                    curVal.Add(cur);
                                }
                            }
                        }
                    }

                    val.Add(curVal);
                }
            }

            return val;
        }


        /// <summary>
        /// Renvoie un tableau contenant les valeurs
        /// </summary>
        public List<List<object>> GetValues()
        {
            List<List<object>> val = new List<List<object>>();

            // A Type outside the three cases leaves val as the empty list it starts as.
            switch (this.Type)
            {
                case "Database":
                    {
                        // With no table name, no connection is opened and the result stays empty.
                        if (!string.IsNullOrEmpty(dbTable))
                        {
                            Kernel.DataBaseHelper.DatabaseManager dbManager = new Kernel.DataBaseHelper.DatabaseManager(dbConnectionItem);
                            string columns = "";

                            foreach (Kernel.RuleBasedSystem.ColumnInfo colInfo in columnInfos)
                            {
                                // This builds a comma-separated column list. For example, columns
                                // A and B give "A, B"; with no column infos, an empty string is
                                // passed.
                                columns += (string.IsNullOrEmpty(columns) ? "" : ", ") + colInfo.Name;
                            }
                            // The column count is passed with the column list, so it follows the
                            // number of entries in columnInfos.
                            val = dbManager.ReadTable(this.dbTable, columns, "", columnInfos.Count);
                            dbManager.Close();
                        }
                        break;
                    }
                case "CSV":
                    {
                        string warning = "";
                        string csvFilePath = csvPath;

                        // A relative path is resolved against the rule-based system path before
                        // the file is read.
                        if (csvRelativePath)
                        {
                            csvFilePath = Kernel.Helpers.Paths.GetPathAbsolutFromProjectPath(csvFilePath, Kernel.Helpers.Paths.RuleBasedSystemPath);
                        }

                        // The file is read into a list of rows, each a list of cell values.
                        val = Kernel.Helpers.FileHelper.GetCsvValues(csvFilePath, csvSeparator, false, ref warning);

                        //Retire les colonnes vides
                        for (int i = 0; val.Count > 0 && val[0] != null && i < val[0].Count; i++)
                        {
                            // Only a first-row cell that is an empty string counts; null or
                            // non-string cells do not. The first such column is removed from every
                            // row, and the loop then stops. For example, a header of "A", "", "B",
                            // "" becomes "A", "B", "", so only one column is dropped per call.
                            if (val[0] != null && val[0][i] as string != null && string.IsNullOrEmpty(val[0][i] as string))
                            {
                                foreach (List<object> subRow in val)
                                {
                                    subRow.RemoveAt(i);
                                }
                                break;
                            }
                        }

                        break;
                    }
                case "Tag":
                    {
                        // This uses the stored tag name, which goes through the name-based
                        // overload and TagManager.
                        val = GetTagValues(Tag);
                        break;
                    }
            }

            return val;
        }


        /// <summary>
        /// Deserialization skips the constructor, and originalName is not a data member, so without
        /// this hook it would be null after loading rather than the loaded name.
        /// </summary>
        [OnDeserialized]
        void MakeSureOriginalNameIsSet(StreamingContext str)
        {
            ResetOriginalName();
        }

        /// <summary>
        /// Mets le nom du facteur en cours comme le nom original, en gros, fait comme si le facteur v enregistré
        /// Cette variable ne v pas sauvegardé dans la configuration, c'est juste un nom qui resait comme snapshot en cas de changement de nom du facteur
        /// </summary>
        public void ResetOriginalName()
        {
            // This takes the current name as the snapshot, so renames are measured from here on.
            originalName = name;
        }



        /// <summary>
        /// Copie les information de l'objet en cours dans un nouvel objet
        /// </summary>
        public Fact Clone()
        {
            // The new instance has no subscribers yet, so these setters fire no handlers. Its
            // OriginalName stays the empty string set by the constructor until ResetOriginalName
            // is called on it.
            Fact fact = new Fact()
            {
                Name = this.Name,
                Description = this.Description,
                Enabled = this.Enabled,
                Type = this.Type,
                DbConnectionItem = this.DbConnectionItem,
                DbTable = this.DbTable,
                ClassCode = this.ClassCode,
                CsvRelativePath = this.CsvRelativePath,
                CsvPath = this.CsvPath,
                CsvSeparator = this.CsvSeparator
            };

            // A new list, so adding or removing entries on the clone leaves the source list
            // unchanged.
            fact.ColumnInfos = ColumnInfos != null ? new List<Kernel.RuleBasedSystem.ColumnInfo>(ColumnInfos) : null;

            fact.TagDataTypeClass = this.TagDataTypeClass != null ? new Dictionary<string, string>(this.TagDataTypeClass) : null;

            fact.Tag = this.Tag;

            return fact;
        }

        /// <summary>
        /// Reprend les informations enregistrées dans un autre objet
        /// </summary>
        /// <param name="fact"></param>
        public void Copy(Fact fact)
        {

            // A null source is ignored and leaves this fact unchanged.
            if (fact != null)
            {
                // Each setter raises events only for values that differ, in this order.
                // OriginalName is not copied, so a copied name shows up as a rename.
                Name = fact.Name;
                Description = fact.Description;
                Enabled = fact.Enabled;
                Type = fact.Type;
                DbConnectionItem = fact.DbConnectionItem;
                DbTable = fact.DbTable;
                ClassCode = fact.ClassCode;
                CsvRelativePath = fact.CsvRelativePath;
                CsvPath = fact.CsvPath;
                CsvSeparator = fact.CsvSeparator;
                // These two assignments go through setters that raise no events, so subscribers
                // learn nothing about column or class map changes.
                ColumnInfos = fact.ColumnInfos != null ? new List<Kernel.RuleBasedSystem.ColumnInfo>(fact.ColumnInfos) : null;

                TagDataTypeClass = fact.TagDataTypeClass != null ? new Dictionary<string, string>(fact.TagDataTypeClass) : null;

                Tag = fact.Tag;
            }
        }

        



        #region INotifyPropertyChanged Members

        #region IRegisterOnPropertyChanged Members

        /// <summary>
        /// Event that is fired when a property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is invoked with this instance as sender and the given property name.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        #endregion

        #region IUnregisterOnPropertyChanged Members

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is validating, registration is skipped entirely, so no handler
            // is attached.
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                if (PropertyChanged != null)
                {
                    // Before adding, any delegate with the same method is removed, so repeated
                    // registration leaves one subscription instead of stacking calls.
                    UnregisterOnPropertyChanged(handler);
                }
                PropertyChanged += handler;
            }
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged != null)
            {
                // GetInvocationList returns a snapshot array, so removing delegates inside the
                // loop does not disturb the iteration.
                foreach (Delegate @delegate in this.PropertyChanged.GetInvocationList())
                {
                    // Matching is by method only, not by target. A handler bound to another object
                    // but using the same method is removed as well.
                    if (@delegate.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)@delegate;

                    }
                }
            }
        }
        #endregion
        #endregion
        #region INotifyPropertyChanging Members

        #region IRegisterOnPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string name)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(name));
            }
        }

        /// <summary>
        /// Overload that forwards collection-changing arguments through the same PropertyChanging
        /// event.
        /// </summary>
        protected void SetChanging(Kernel.Collections.PHINotifyCollectionChangingEventArgs args)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, args);
            }
        }
        #endregion

        #region IUnregisterOnPropertyChanging Members

        /// <summary>
        /// Mirrors RegisterOnPropertyChanged: no action while validating, and an earlier
        /// subscription with the same method is replaced.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                if ((PropertyChanging == null))
                {
                    PropertyChanging += handler;
                }
                else
                {
                    UnregisterOnPropertyChanging(handler);
                    PropertyChanging += handler;
                }
            }
        }

        /// <summary>
        /// Removes every subscribed delegate whose method matches the handler's method, whatever
        /// its target.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if ((PropertyChanging != null))
            {
                foreach (Delegate @delegate in PropertyChanging.GetInvocationList())
                {
                    if (@delegate.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)@delegate;
                    }
                }
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Runs at most once, because it sets disposed at the end. With disposing false, only the
        /// flags change and every field is kept.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!disposed && !disposeSuppressed)
            {
                if (disposing)
                {
                    // This clears the string fields and empties and drops both collections.
                    // enabled, csvRelativePath and originalName are left as they were.
                    name = null;
                    classCode = null;
                    type = null;
                    if (columnInfos != null)
                    {
                        columnInfos.Clear();
                    }
                    columnInfos = null;
                    csvSeparator = null;
                    csvPath = null;
                    tag = null;
                    if (tagDataTypeClass != null)
                    {
                        tagDataTypeClass.Clear();
                    }
                    tagDataTypeClass = null;
                    dbConnectionItem = null;
                    dbTable = null;
                    description = null;
                }
                disposed = true;
                disposeSuppressed = false;
            }
        }

        /// <summary>
        /// These set the same defaults as the field initializers for instances created with new;
        /// deserialized instances bypass this constructor.
        /// </summary>
        public Fact()
        {
            enabled = true;
            columnInfos = new List<Kernel.RuleBasedSystem.ColumnInfo>();
            originalName = "";
            csvRelativePath = true;
        }
    }
}
