/*
 * Wraps a GBitmap graphics object for scripts, adding an image Source property and media controls
 * on top of the rotatable script base. Reading Source gives the dynamic runtime image when the
 * bitmap is dynamic, otherwise its static file path. Writing Source runs a chain of checks,
 * stopping with a localized log message at the first failure, and stores a path relative to the
 * images folder. Play, Pause, Restart and Reload forward to the wrapped bitmap.
 */
namespace BitmapScripting 
{
    using System.Collections.Generic;
    using System.IO;
    using System;

    using Graphics.Objects.ScriptObjects;
    using Graphics.Objects;

    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings.LogLevel;
    using Kernel.Messages;
    using Kernel.Helpers;

    internal class BitmapScriptObject : RotatableScriptBase.RotatableScriptObject, IBitmap, IAbstractGObjectRotatable, IAbstractGObject
    {
        // Variables

        private object item;

        // Constructors

        public BitmapScriptObject(GBitmap bitmap) : base(bitmap) {
            // The same bitmap goes to the base class and is kept here as an object, which every
            // member casts back to GBitmap.
            item = bitmap;
        }

        // Source property

        public string Source {
            get {
                if (((GBitmap)item).Source.IsDynamic.Value) {

                    return (((GBitmap)item).Source.DynamicSource.SelectedRuntimeImageSource);

                }
                else {

                    return (((GBitmap)item).Source.SrcFile.SourceFile);

                }
            }
            // Failures never throw to the script; every rejected case logs at Always severity and
            // leaves the stored source unchanged.
            set {
                try {

                    string itemName = ((AbstractGObject)item).ItemName;
                    string imagesPath;
                    string dynamicMessage;
                    int prefixLength;
                    string libraryMessage, alreadyDefinedMessage, extensionMessage, notExistMessage, fullPath, relativePath;
                    string currentSource;
                    string originalPath;

                    // A dynamic bitmap picks its image at runtime, so a static path cannot be
                    // assigned to it.
                    if (((GBitmap)item).Source.IsDynamic.Value) {

                        dynamicMessage = string.Format(StringTable.GBitmap_Error_ImageIsDynamic, itemName, "Source");
                        RuntimeLogger.Log(MessageSeverity.Always, RuntimeSource.ScriptAPIs, dynamicMessage);

                        return;
                    }

                    imagesPath = Paths.ImagesPath;
                    relativePath = value;
                    fullPath = string.Empty;

                    if (Path.IsPathRooted(relativePath)) {

                        // A rooted path is accepted only if it contains the images folder path
                        // somewhere in it.
                        if (!relativePath.Contains(imagesPath)) {

                            libraryMessage = string.Format(StringTable.GBitmap_Error_ImageLibraryNotFound, relativePath);
                            RuntimeLogger.Log(MessageSeverity.Always, RuntimeSource.ScriptAPIs, libraryMessage);

                            return;
                        }

                        fullPath = relativePath;

                        originalPath = relativePath;
                        prefixLength = imagesPath.Length;
                        // Drops the first imagesPath.Length characters; with images path C:\Img\
                        // and value C:\Img\a.png this leaves a.png, the form stored in SourceFile.
                        relativePath = originalPath.Substring(prefixLength, originalPath.Length - prefixLength);

                    } else {

                        // Plain concatenation adds no separator, so the relative value is joined
                        // directly onto the images path.
                        fullPath = string.Concat(imagesPath, relativePath);
                    }

                    // Reading through the getter means the relative value is compared,
                    // case-insensitively, against the stored file path.
                    currentSource = Source;

                    if (relativePath.ToUpper() == currentSource.ToUpper()) {

                        alreadyDefinedMessage = string.Format(StringTable.GBitmap_Error_ImageAlreadyDefined, itemName, currentSource);
                        RuntimeLogger.Log(MessageSeverity.Always, RuntimeSource.ScriptAPIs, alreadyDefinedMessage);

                        return;
                    }

                    // Both sides are upper-cased, so the extension match ignores case; a path with
                    // no extension gives an empty string and is rejected.
                    if (!new List<string> { ".BMP", ".GIF", ".ICO", ".JPG", ".JPEG", ".JPE", ".JFIF", ".PNG", ".TIF", ".TIFF" }.Contains(Path.GetExtension(fullPath).ToUpper())) {

                        extensionMessage = string.Format(StringTable.GBitmap_Error_InvalidExtension, fullPath);
                        RuntimeLogger.Log(MessageSeverity.Always, RuntimeSource.ScriptAPIs, extensionMessage);

                        return;
                    }

                    // Existence is checked on the full path, while only the relative path is saved
                    // below.
                    if (!File.Exists(fullPath)) {

                        notExistMessage = string.Format(StringTable.GBitmap_Error_ImageNotExist, fullPath);
                        RuntimeLogger.Log(MessageSeverity.Always, RuntimeSource.ScriptAPIs, notExistMessage);
                        
                        return;
                    }

                    ((GBitmap)item).Source.SrcFile.SourceFile = relativePath;

                }
                catch (Exception x) {

                    // Any exception raised during validation is logged with the property name and
                    // the exception text rather than rethrown.
                    string exceptionMessage = string.Format(StringTable.GBitmap_Error_ExceptionInSetAccessor, "Source", x);
                    RuntimeLogger.Log(MessageSeverity.Always, RuntimeSource.ScriptAPIs, exceptionMessage);
                }
            }
        }

        // Media methods

        public void Play() {

            object target = item;

            // With no wrapped bitmap the call does nothing.
            if (target == null) {

                return;
            }

            ((GBitmap)target).Play();
        }
        public void Pause() {

            object target = item;

            if (target == null) {

                return;
            }

            ((GBitmap)target).Pause();
        }
        public void Restart() {

            object target = item;

            if (target == null) {

                return;
            }

            ((GBitmap)target).Restart();
        }
        /// <summary>
        /// Like Play, Pause and Restart, returns silently when no bitmap is held and otherwise
        /// delegates to the GBitmap.
        /// </summary>
        public void Reload() {

            object target = item;

            if (target == null) {

                return;
            }

            ((GBitmap)target).Reload();
        }

    }
}
