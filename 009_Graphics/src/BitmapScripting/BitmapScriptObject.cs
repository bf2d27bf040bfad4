/*
 * Exposes a wrapped GBitmap to scripts as an IBitmap, so a script can read its image source,
 * replace a static image file, and control playback. The Source getter reports either the dynamic
 * runtime source or the static file. The setter validates a new path against the images base path,
 * the current source, an extension list and the file system. On any failure it logs an error and
 * leaves the bitmap unchanged. Play, Pause, Restart and Reload forward to the wrapped bitmap when
 * it is not null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConfigSuite.Internationalization;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Messages;
using ScriptRuntime;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace BitmapScripting
{
    internal class BitmapScriptObject : RotatableScriptObject, IBitmap
    {
        /// <summary>
        /// Held as object and cast to GBitmap at every use; the same instance is also handed to the
        /// RotatableScriptObject base.
        /// </summary>
        private readonly object gBitmap;
        public BitmapScriptObject(GBitmap gBitmap) : base(gBitmap) => this.gBitmap = gBitmap;

        #region IBitmap Members

        #region IBitmap Properties

        public string Source
        {
            // Dynamic bitmaps report their selected runtime image source; static ones report the
            // stored file path, which the setter keeps relative to the images base path.
            get => ((GBitmap) gBitmap).Source.IsDynamic.Value
            ? ((GBitmap) gBitmap).Source.DynamicSource.SelectedRuntimeImageSource
            : ((GBitmap) gBitmap).Source.SrcFile.SourceFile;
            set
            {
                try
                {
                    var itemName = ((AbstractGObject) gBitmap).ItemName;

                    // A dynamic bitmap's source cannot be replaced from script, so the setter logs
                    // an error and returns without touching it.
                    if (((GBitmap) gBitmap).Source.IsDynamic.Value)
                    {
                        var message = string.Format(StringTable.GBitmap_Error_ImageIsDynamic, itemName,
                            "Source");
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, message);
                        return;
                    }

                    var baseImagesPath = Paths.ImagesPath;
                    var imageSource = value;
                    var fileName = string.Empty;

                    // A rooted path must contain the images base path and is reduced to its
                    // relative part for storage. For example, base "C:\Img\" and value
                    // "C:\Img\a.png" give fileName "C:\Img\a.png" and imageSource "a.png".
                    if (Path.IsPathRooted(imageSource))
                    {
                        // Checks the presence of the base path in the image value
                        if (!imageSource.Contains(baseImagesPath))
                        {
                            var message = string.Format(StringTable.GBitmap_Error_ImageLibraryNotFound, imageSource);
                            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, message);
                            return;
                        }

                        fileName = imageSource;
                        imageSource = imageSource.Substring(baseImagesPath.Length);
                    }
                    else
                    {
                        // A relative value is joined to the base path so the extension and
                        // existence checks see a full path, while the relative form is what gets
                        // stored.
                        fileName = baseImagesPath + imageSource;
                    }

                    // Reading Source here returns the current relative file, so reassigning the
                    // same image, in any letter case, is logged as already defined rather than
                    // applied.
                    var sourcePath = Source;

                    if (imageSource.ToUpper() == sourcePath.ToUpper())
                    {
                        var message = string.Format(StringTable.GBitmap_Error_ImageAlreadyDefined, itemName,
                            sourcePath);
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, message);
                        return;
                    }

                    var validExtensions = new List<string>
                    {
                        ".BMP",
                        ".GIF",
                        ".ICO",
                        ".JPG",
                        ".JPEG",
                        ".JPE",
                        ".JFIF",
                        ".PNG",
                        ".TIF",
                        ".TIFF"
                    };

                    // The extension is uppercased before lookup, so ".png" and ".PNG" both pass,
                    // while a name with no extension yields an empty string and is rejected.
                    if (!validExtensions.Contains(Path.GetExtension(fileName).ToUpper()))
                    {
                        var message = string.Format(StringTable.GBitmap_Error_InvalidExtension, fileName);
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, message);
                    }
                    else if (!File.Exists(fileName))
                    {
                        var message = string.Format(StringTable.GBitmap_Error_ImageNotExist, fileName);
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, message);
                    }
                    else
                    {
                        ((GBitmap) gBitmap).Source.SrcFile.SourceFile = imageSource;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception raised while validating is logged with the property name
                    // instead of reaching the calling script.
                    var message = string.Format(StringTable.GBitmap_Error_ExceptionInSetAccessor, "Source", ex);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, message);
                }
            }
        }

        #endregion

        #region IBitmap Methods

        /// <summary>
        /// Each playback method does nothing when the wrapped bitmap is null.
        /// </summary>
        public void Play()
        {
            var objectToPlay = gBitmap;
            ((GBitmap) objectToPlay)?.Play();
        }

        public void Pause()
        {
            if (gBitmap != null)
            {
                var imageToPause = (GBitmap) gBitmap;
                imageToPause.Pause();
            }
        }

        public void Restart()
        {
            if (gBitmap != null)
            {
                var imageToRestart = (GBitmap) gBitmap;
                imageToRestart.Restart();
            }
        }

        public void Reload()
        {
            if (gBitmap != null)
            {
                var imageToReload = (GBitmap) gBitmap;
                imageToReload.Reload();
            }
        }

        #endregion

        #endregion
    }
}
