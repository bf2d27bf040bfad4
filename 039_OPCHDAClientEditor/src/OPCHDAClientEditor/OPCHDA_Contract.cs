/*
 * Holds an OPCHDAProperties instance and saves it as XML through DataContractSerializer. Save
 * serializes only that properties object, never the contract itself, and protects the target file
 * with a ".bak" copy that is put back if writing fails and deleted once it succeeds. The attached
 * OPCHDADocument is not saved, and Save reads it only when logging an error, for the document name
 * and editor reference. Dispose drops the document reference and disposes the properties, at most
 * once.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using OPCHDAClientEditor.OPCHDAKernel;
using File = System.IO.File;
using ConfigSuite.ProjectSettings;
using OPCHDAClientEditor;
using System.Runtime.CompilerServices;

namespace OPCHDAClientEditor
{
    [DataContract(Name = "OPCHDA_Contract", Namespace = "OPCHDAClientEditor")]
    [KnownType(typeof(IOPCHDA))]
    [KnownType(typeof(OPCHDAProperties))]
    [KnownType(typeof(IOPCHDAItem))]
    [KnownType(typeof(OPCHDAItemProperties))]
    public class OPCHDA_Contract : IDisposable
    {
        /// <summary>
        /// Under the data contract this is the only member, named OPCHDA; Save below bypasses the
        /// contract and serializes this object directly.
        /// </summary>
        [DataMember(Name = "OPCHDA")]
        private OPCHDAProperties m_oProperties;
        private OPCHDADocument m_oDocumentAccess;
        public OPCHDADocument Document
        {
            get
            {
                return m_oDocumentAccess;
            }
            set
            {
                m_oDocumentAccess = value;
            }
        }

        public OPCHDA_Contract()
        {
            m_oProperties = new OPCHDAClientEditor.OPCHDAKernel.OPCHDAProperties();
        }

        #region IDocument Members

        public void Save(string path)
        {
            Save(path, this);
        }

        /// <summary>
        /// Example: saving to cfg.xml when cfg.xml exists first copies it to cfg.xml.bak, replacing
        /// any older backup.
        /// </summary>
        static void Save(string path, OPCHDA_Contract contract)
        {
            FileStream oFileStream = null;
            XmlDictionaryWriter oWriter = null;
            var bRestore = false;
            string strBackUpPath = string.Format("{0}.bak", path);

            // Backup del file esistente.
            if (File.Exists(path))
            {
                if (File.Exists(strBackUpPath)) File.Delete(strBackUpPath);
                File.Copy(path, strBackUpPath);
            }

            try
            {
                string strPath = Kernel.Helpers.Paths.GetFolderFromPath(path);

                if (!Directory.Exists(strPath))
                    Directory.CreateDirectory(strPath);

                // Set just before the file is emptied, because from here until the writer closes,
                // a failure leaves the target incomplete and finally must copy the backup back.
                bRestore = true;
                // FileMode.OpenOrCreate below does not truncate, so the file is emptied first;
                // otherwise a shorter document would be followed by the old file's tail.
                File.WriteAllText(path, string.Empty);
                oFileStream = new FileStream(path, FileMode.OpenOrCreate);

                oWriter = XmlDictionaryWriter.CreateTextWriter(oFileStream);

                // Uses the runtime type, so a subclass of OPCHDAProperties is written with its own
                // contract.
                var oDataContract = new DataContractSerializer(contract.m_oProperties.GetType());
                oDataContract.WriteObject(oWriter, contract.m_oProperties);

                oWriter.Close();
                // Cleared only after the writer has closed and flushed the XML, so finally deletes
                // the backup instead of restoring it.
                bRestore = false;
                oWriter = null;

                oFileStream.Close();
                oFileStream.Dispose();
                oFileStream = null;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception oError)
            {
                // Errors are logged, not rethrown, so the caller of Save gets no exception; the
                // backup restore still runs in finally.
                Logger.Log(LogLevel.MessageSeverity.ERROR, new MessageData(oError, contract.Document.FullNameDocument, contract.Document.GetEditorReference()));
            }
            finally
            {
                // Still non-null only when an exception skipped the normal close in the try block.
                if (oWriter != null)
                {
                    oWriter.Close();
                    oWriter = null;
                }

                if (oFileStream != null)
                {
                    oFileStream.Close();
                    oFileStream.Dispose();
                    oFileStream = null;
                }

                // If no file existed before the save, there is no backup, and a failed write
                // leaves the partial file in place.
                if (bRestore)
                {
                    // Se la scrittura fallisce ripristino il file dal backup.
                    if (File.Exists(strBackUpPath))
                    {
                        if (File.Exists(path))
                            File.Delete(path);

                        File.Copy(strBackUpPath, path);
                    }
                }
                else if (File.Exists(strBackUpPath))
                {
                    File.Delete(strBackUpPath);
                }
            }
        }

        #endregion


        #region Public members

        /// <summary>
        /// Replacing the object here changes what the next Save writes and what Dispose disposes.
        /// </summary>
        public OPCHDAProperties OPCHDASerialization
        {
            get { return m_oProperties; }
            set
            {
                m_oProperties = value;
            }
        }

        #endregion

        #region IDisposable methods

        #region IDisposable Members

        private bool bDisposed;

        public void Dispose()
        {
            // Dispose devono includere un Dispose classico per la cancellazione
            // dei campi unmanaged
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose()
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls return here, so the properties are disposed at most once.
            if (bDisposed) return;
            // With disposing false, only the flag is set and the fields are left alone.
            if (disposing)
            {
                m_oDocumentAccess = null;
                m_oProperties.Dispose();
            }

            bDisposed = true;

        }
        #endregion

        #endregion
    }
}
