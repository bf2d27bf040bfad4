/*
 * Holds the serializable settings for one CSV source: its path, separator, read-only and reload
 * flags, and whether the path is stored relative to the project. Each setter wraps its change in
 * SetChanging/SetChanged from AbstractPropertyContainer. Toggling RelativePath rewrites the stored
 * path between absolute and project-relative form, and FullPath always resolves it back to an
 * absolute path. Clone, CompareTo and Dispose round out copying, equality checks and cleanup.
 */
using System;
using System.Runtime.Serialization;
using ConfigSuite.ProjectSettings;
using Kernel;
using Kernel.Helpers;

namespace Editors.PropertyObjects
{
    [DataContract(Name = "CsvPropConfig", Namespace = "Editors.PropertyObjects")]
    public class CsvPropConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable
    {
        [DataMember(Name = "Path")]
        private string _path;

        [DataMember(Name = "Separator")]
        private string _separator;

        [DataMember(Name = "IsReadOnly")]
        private bool _isReadOnly;

        [DataMember(Name = "AutomaticReload")]
        private bool _automaticReload;

        [DataMember(Name = "RelativePath")]
        private bool _relativePath;

        /// <summary>
        /// This field is public and has no DataMember attribute, so it is not serialized. The
        /// constructor sets it to -1. DataContractSerializer does not run constructors, so a
        /// deserialized instance holds 0 instead.
        /// </summary>
        public long CsvLastTicks;

        public CsvPropConfig()
        {
            _path = "";
            _separator = ";";
            _isReadOnly = true;
            CsvLastTicks = -1L;
            // The final separator comes from the project export setting; the ";" assignment above
            // is overwritten here.
            _separator = ProjectSettingsHandler.ExportSeparator;
        }

        public string Path
        {
            get => _path;
            set
            {
                if (_path != value)
                {
                    SetChanging("Path");
                    _path = value;
                    SetChanged("Path");
                }
            }
        }

        public string FullPath
        {
            get
            {
                if (!RelativePath)
                {
                    return Path;
                }

                // When the path is relative, it is resolved against the project path to give an
                // absolute one.
                return Paths.GetPathAbsolutFromProjectPath(Path, "");
            }
        }

        public string Separator
        {
            get => _separator;
            set
            {
                if (!(_separator != value))
                {
                    return;
                }

                SetChanging("Separator");
                _separator = value;
                SetChanged("Separator");
            }
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (_isReadOnly != value)
                {
                    SetChanging("IsReadOnly");
                    _isReadOnly = value;
                    SetChanged("IsReadOnly");
                }
            }
        }

        public bool AutomaticReload
        {
            get => _automaticReload;
            set
            {
                if (_automaticReload != value)
                {
                    SetChanging("AutomaticReload");
                    _automaticReload = value;
                    SetChanged("AutomaticReload");
                }
            }
        }

        public bool RelativePath
        {
            get => _relativePath;
            set
            {
                SetChanging("RelativePath");
                if (_relativePath != value)
                {
                    _relativePath = value;
                    // The path is written to the field directly rather than through Path. The
                    // stored text is converted to match the new mode, and listeners learn of the
                    // change through the SetChanged("Path") that follows.
                    _path = Paths.ChangePathMode(_path, Paths.ProjectPath, _relativePath);
                    SetChanged("RelativePath");
                    SetChanged("Path");
                }
            }
        }

        public virtual object Clone()
        {
            // Using the runtime type makes a subclass clone into its own type. Values are copied
            // through the setters, so the clone raises change notifications. CsvLastTicks is not
            // copied and keeps the constructor value of -1.
            object obj = Activator.CreateInstance(GetType());
            ((CsvPropConfig)obj).Path = Path;
            ((CsvPropConfig)obj).Separator = Separator;
            ((CsvPropConfig)obj).IsReadOnly = IsReadOnly;
            ((CsvPropConfig)obj).AutomaticReload = AutomaticReload;
            ((CsvPropConfig)obj).RelativePath = RelativePath;
            return obj;
        }

        /// <summary>
        /// Returns 0 only when Path, Separator, IsReadOnly and AutomaticReload all match; any
        /// difference, including a non-CsvPropConfig argument, gives 1. It never returns -1 and
        /// ignores RelativePath.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is CsvPropConfig csvPropConfig))
            {
                return 1;
            }

            if (Path.CompareTo(csvPropConfig.Path) == 0 && Separator.CompareTo(csvPropConfig.Separator) == 0)
            {
                bool is_ReadOnly = IsReadOnly;
                if (is_ReadOnly.CompareTo(csvPropConfig.IsReadOnly) == 0)
                {
                    bool automaticReload = AutomaticReload;
                    if (automaticReload.CompareTo(csvPropConfig.AutomaticReload) == 0)
                    {
                        return 0;
                    }
                }
            }

            return 1;
        }

        protected override void Dispose(bool disposing)
        {
            // The _disposed guard makes repeated calls do nothing. Managed strings are cleared
            // only on an explicit dispose, and the base cleanup runs before the flag is set.
            if (!_disposed)
            {
                if (disposing)
                {
                    _path = null;
                    _separator = null;
                }

                base.Dispose(disposing);
                _disposed = true;
            }
        }
    }
}
