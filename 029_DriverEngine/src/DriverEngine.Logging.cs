using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DriverEngine
{
    public partial class DriverEngine : Kernel.Engine.AbstractEngine
    {
        #region Funciones aux

        /// <summary>
        /// Recursively flattens nested List&lt;object&gt; items in order, e.g. [1,[2,[3]],4]
        /// becomes [1,2,3,4]; other collection types stay as single items.
        /// </summary>
        public static List<object> FlattenList(List<object> input)
        {
            List<object> result = new List<object>();
            foreach (object item in input)
            {
                List<object> nestedList = item as List<object>;
                if (nestedList != null)
                {
                    result.AddRange(FlattenList(nestedList));
                }
                else
                {
                    result.Add(item);
                }
            }
            return result;
        }

        #endregion
        /// <summary>
        /// Does nothing when no drivers are loaded or when no driver owns driverItemAddress; tags
        /// of an unknown address keep their quality and get no finish event.
        /// </summary>
        private void LogTagFinishErrors(object driverItemAddress, object result, List<Kernel.Tag.ITagComm> tagComms, bool isReadOperation)
        {
            //recuperar el driver relacionado
            if (this.externDlls == null)
                //engine no ejecutado
                return;

            DriverExternDll associatedDriver = null;
            bool found = false;


            if (this.externDlls != null)
            {
               
                //recorrer todos los driver
                foreach (DriverExternDll driverItem in this.externDlls.Values)
                {
                    // Stops the outer loop once the inner loop has matched, so the first driver
                    // that holds the address wins.
                    if (found) break; // Si ya se encontró el driver, terminar el bucle foreach
                    if (driverItem != null && driverItem.DriverItemsDic != null)
                    {
                        foreach (List<object> values in driverItem.DriverItemsDic.Values)
                        {
                            // Contains uses Equals, so a boxed address matches by value, not by
                            // reference.
                            if (values.Contains(driverItemAddress))
                            {
                                associatedDriver = driverItem;
                                found = true;
                                break; // Termina el bucle interno si se encuentra el driver
                            }
                        }
                            
                    }
                }
            }
            

            //si distinto de null
            if (associatedDriver != null)
            {   
                //De el runtime instance me de el método get error descripcion
                string errorDescription = GetDriverErrorInfo(associatedDriver, result);


                foreach (Kernel.Tag.ITagComm tagComm in tagComms)
                {
                    //Llamamos al evento de comms de lectura/escritura
                    tagCommResultFinish(tagComm, (int)result, isReadOperation);

                    //Llamamos al evento del error
                    string errorMessage = ConfigSuite.Internationalization.StringTable.DriverExternDll_WriteFinish_Error; ;
                    Kernel.Messages.RuntimeSource runtimeSource = Kernel.Messages.RuntimeSource.WriteFinish;
                    if(isReadOperation == true)
                    {   
                        errorMessage = ConfigSuite.Internationalization.StringTable.DriverExternDll_ReadFinish_Error;;
                        runtimeSource = Kernel.Messages.RuntimeSource.ReadFinish;
                    }

                    // Logging depends on the tag's group ("driver/solution") being in the logger
                    // configuration.
                    if (IsGroupConfigured(tagComm.CommUri.Group)) // Si está activo el log
                    {
                        //Recuperar el nombre
                        string tagName = null;
                        if (tagComm is Kernel.Tag.ITag)
                        {
                            //si el nombre es una estructura
                            tagName = ((Kernel.Tag.ITag)tagComm).Name.ValueString.Contains("/") ? ((Kernel.Tag.ITag)tagComm).Name.ValueString.Split('/')[1] : ((Kernel.Tag.ITag)tagComm).AtomicName;
                        }
                        else if (tagComm is Kernel.Tag.TagManager)
                        {
                            tagName = Kernel.Helpers.Paths.GetParcialPath(((Kernel.Tag.TagManager)tagComm).Name);
                        }
                        // An empty name skips the log and also the quality change below, since
                        // continue jumps to the next tag.
                        if (string.IsNullOrEmpty(tagName))
                            continue;

                        //Lanzar evento
                        Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, runtimeSource, string.Format(errorMessage, tagName, errorDescription));
                    }

                    //Ajuste quality
                    if (tagComm is Kernel.Tag.ITag)
                    {
                        // Quality is set to bad for each failed tag; a TagManager marks each of
                        // its flat tags, skipping null entries.
                        SetTagQualityToBadConfig((Kernel.Tag.ITag)tagComm, 0);
                    }
                    else if (tagComm is Kernel.Tag.TagManager)
                    {
                        foreach(var tag in ((Kernel.Tag.TagManager)tagComm).FlatTags)
                        {
                            if (tag != null)
                            {
                                Kernel.Tag.ITag tagE = (Kernel.Tag.ITag)tag;
                                SetTagQualityToBadConfig(tagE, 0);
                            }
                        }
                    }
                }
            }
        }

        //Función para ver si está activa o no el log
        private bool IsDocumentDriverSupported(DriverEditor.DriverDocument d)
        {
            //En caso de que no esté ninguna comm relacionada
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured == null)
            {
                return true;
            }
            
            //Obtenemos el FullName sin el nombre del fichero en la solución
            if (d == null) 
                return false;
            string aux = d.FullNameDocument;

            // IndexOfAny must be above zero, so a separator at index 0 leaves the name unchanged;
            // the cut then uses only the platform separator, so a '/' name on Windows or a '\'
            // name on Linux keeps its prefix, since IndexOf returns -1 and +1 makes the Substring
            // start at 0.
            if (aux.IndexOfAny(new char[] { '/', '\\' }) > 0) // Comprueba si aux contiene '/' o '\'
            {
                aux = aux.Substring(aux.IndexOf(Path.DirectorySeparatorChar.ToString()) + 1);
            }
            //Llamamos la función de ayuda
            return IsDriverConfigured(d.DriverType, aux.ToString());
        }

        private bool IsGroupConfigured(string d)
        {
            //En caso de que no esté ninguna comm relacionada
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured == null)
            {
                return true;
            }
            if (string.IsNullOrEmpty(d))
                return false;

            //Separamos el driver de la solución
            int index = d.IndexOfAny(new char[] { '/', '\\' }); // Busca el primer carácter '/' o '\'
            // A group with no separator cannot name a solution, so it is never logged once a
            // configuration exists.
            if (index < 0)
                return false;
            // Only the first separator splits; "Drv/Sol/Sub" gives driver "Drv" and solution
            // "Sol/Sub".
            string driver = d.Substring(0, index);
            string solucion = d.Substring(index + 1);

            //Comprobar si la solución está relacionada con alguna del event viwer
            return IsDriverConfigured(driver, solucion);
        }

        //Comprueba si la solución está configurada para el driver en el log
        private bool IsDriverConfigured(string driverType, string solutionName)
        { 
            bool res = false;
            // A trailing "Lnx" is removed so Linux driver types share the configured list of the
            // base type, e.g. "ModbusLnx" is looked up as "Modbus".
            if (driverType.EndsWith("Lnx"))
            {
                //Extraemos esta parte de la cadena
                driverType = driverType.Substring(0, driverType.Length - 3);
            }

            //En caso de que no esté ninguna comm relacionada
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured == null)
            {
                return true;
            }

            if (driverType == null || solutionName == null)
                return res;

            // Obtenemos la lista configurada para el driver
            if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured.TryGetValue(driverType, out List<string> values))
                return res;

            // Verificamos si la solución está contenida en ella
            res = (values.IndexOf(solutionName) >= 0);

            return res;
        }

        public void Driver_SendLogEvent(int severity, string message)
        { 
            ConfigSuite.ProjectSettings.LogLevel.MessageSeverity severityForLog = new ConfigSuite.ProjectSettings.LogLevel.MessageSeverity();

            // Messages sent while the engine is stopped are dropped.
            if (!this.IsRunning)
                return;

            // Driver severities 0-4 map from Verbose to Error; any other value, negative ones
            // included, is logged as Error.
            switch (severity)
            {
                case 0:
                    severityForLog = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Verbose;
                    break;
                case 1:
                    severityForLog = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug;
                    break;
                case 2:
                    severityForLog = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info;
                    break;
                case 3:
                    severityForLog = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning;
                    break;
                case 4:
                    severityForLog = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error;
                    break;
                default:
                    severityForLog = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error;
                    break;

            }
            Kernel.Helpers.RuntimeLogger.Log(severityForLog, Kernel.Messages.RuntimeSource.EngineMethod, message); 
            
        }

        private string GetDriverErrorInfo(DriverExternDll externDriver, object id)
        {
            string errorDescription = null;
            int errorId = 0;

            // Obtener la descripción de error
            MethodInfo GetErrorInfoMethod = null;
            object[] parameters = null;
            object resultmethod = null;
            // id must turn into an int through ToString; otherwise, or when the driver has no
            // GetErrorInfo, the generic not-specified text is returned.
            if (externDriver != null && id != null && int.TryParse(id.ToString(), out errorId))
            {
                //Estructura de los parámetros y resultmethod es un array de obejtos, y tiene que ser así por ese orden pq sino no funciona.
                GetErrorInfoMethod = externDriver.GetErrorInfoMethod;
                if (GetErrorInfoMethod == null)
                {
                    // Obtener el método GetErrorInfo del driver 
                    GetErrorInfoMethod = externDriver.GetErrorInfoMethod = externDriver.RuntimeInstance.GetType().GetMethod("GetErrorInfo");
                }

                if (GetErrorInfoMethod != null)
                {
                    parameters = new object[] { errorId };

                    // GetErrorInfo is called with one int argument; an exception it throws comes
                    // back wrapped in TargetInvocationException.
                    resultmethod = GetErrorInfoMethod.Invoke(externDriver.RuntimeInstance, parameters);
                    if (resultmethod != null)
                    {
                        errorDescription = resultmethod.ToString();
                    }
                }
            }

            //Si no se ha obtenido descripción
            if (errorDescription == null)
            {
                errorDescription = ConfigSuite.Internationalization.StringTable.Error_NotSpecified;
            }

            return errorDescription;
        }

        /// <summary>
        /// Searches the direct type strings first and then the tag managers; the first document
        /// that contains the tag wins, and null means no owner.
        /// </summary>
        private DriverEditor.DriverDocument FindOwningDocument(Kernel.Tag.ITypeString tagComm)
        {
            DriverEditor.DriverDocument associatedDriver = null;
            if (tagComm == null)
                return associatedDriver;

            if (DocumentTypeStrings != null)
            {
                //Primero buscamos en la lista directa
                foreach (var entry in DocumentTypeStrings)
                {
                    if (entry.Value.Contains(tagComm))
                    {
                        associatedDriver = entry.Key;
                        break;
                    }
                }
            }

            if ( associatedDriver ==  null && documentTagManagers != null)
            {
                //Buscamos en la lista de CPS
                foreach (var entry in documentTagManagers)
                {
                    if (entry.Value.Contains<Kernel.Tag.ITypeString>(tagComm))
                    { 
                        associatedDriver = entry.Key;
                        break;
                    }
                }
            }

            return associatedDriver;
        }

        /// <summary>
        /// Like FindOwningDocument but searches only the direct type strings, not the tag managers.
        /// </summary>
        private DriverEditor.DriverDocument FindDocumentOfTypeString(Kernel.Tag.ITypeString typeString)
        {
            DriverEditor.DriverDocument associatedDriver = null;
            if (typeString != null && DocumentTypeStrings != null)
            {
                //Buscamos en la lista directa
                foreach (var entry in DocumentTypeStrings)
                {
                    if (entry.Value.Contains(typeString))
                    {
                        associatedDriver = entry.Key;
                        break;
                    }
                }
            }

            return associatedDriver;
        }
    }

}
