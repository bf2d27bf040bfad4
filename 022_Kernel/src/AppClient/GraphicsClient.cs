/*
 * Sends requests to a gRPC graphics service to save one graphic, one template, all graphics or all
 * templates as HTML, each tagged with an optional label. All four methods share a lazily built
 * Client that is created on first use and reset to null after any failure. The next call then
 * builds a fresh channel. Replies are discarded and no deadline is passed. Failures are not
 * returned to the caller; instead they are written to the runtime log as Graphics errors.
 */
using System;
using System.ServiceModel;


using Grpc.Core;

using GrpcProto.Protos;
using Google.Protobuf.Collections;

namespace Kernel.AppClient
{
    public class GraphicsClient
    {
        /// <summary>
        /// Separate from the engine client's cache. Null means the next Client access creates one.
        /// </summary>
        static GrpcProto.Protos.Graphics.GraphicsClient client = null;

        public static GrpcProto.Protos.Graphics.GraphicsClient Client
        {
            get
            {
                if (client is null) client = new GrpcProto.Protos.Graphics.GraphicsClient(Kernel.Helpers.GrpcCertificateHelper.CreateGrpcChannel(false));

                return client;
            }
        }

        public static void SaveGraphicAsHTML(string pathGraphic, string tag)
        {
            string mensageDeErro;

            try
            {
                // A null path or tag becomes an empty string, because string fields in generated
                // protobuf C# messages reject null.
                var reply = Client.SaveGraphicAsHTML(new SaveGraphicAsHTMLRequest
                {
                    PathGraphic = pathGraphic ?? "",
                    Tag = tag ?? ""
                });
            }
            catch (Exception e)
            {
                // The logged text is the method name, then a localized message from the string
                // table, then the exception's own message.
                mensageDeErro = "GraphicsClient.SaveGraphicAsHTML" + ConfigSuite.Internationalization.StringTable.SaveHtml_ClientException + e.Message;

                client = null;

                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.Graphics, mensageDeErro);
            }
        }

        public static void SaveTemplateAsHTML(string path, string tag = null)
        {
            string mensageDeErro;

            try
            {
                // Handles null the same way as SaveGraphicAsHTML, but uses a conditional for the
                // tag instead of ??.
                var reply = Client.SaveTemplateAsHTML(new SaveTemplateAsHTMLRequest { PathTemplate = path ?? "", Tag = tag == null ? "" : tag });
            }
            catch (Exception e)
            {
                mensageDeErro = "GraphicsClient.SaveTemplateAsHTML" + ConfigSuite.Internationalization.StringTable.SaveHtml_ClientException + e.Message;

                client = null;

                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.Graphics, mensageDeErro);
            }
        }

        public static void SaveAllGraphicsAsHTML(string tag)
        {
            string mensageDeErro;

            try
            {
                // A null tag is sent as an empty string.
                var reply = Client.SaveAllGraphicsAsHTML(new SaveAllGraphicsAsHTMLRequest { Tag = tag ?? "" });
            }
            catch (Exception e)
            {
                mensageDeErro = "GraphicsClient.SaveAllGraphicsAsHTML" + ConfigSuite.Internationalization.StringTable.SaveHtml_ClientException + e.Message;
                client = null;

                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.Graphics, mensageDeErro);
            }
        }

        /// <summary>
        /// The tag defaults to null, which is then sent as an empty string.
        /// </summary>
        public static void SaveAllTemplatesAsHTML(string tag = null)
        {
            string mensageDeErro;

            try
            {
                var reply = Client.SaveAllTemplatesAsHTML(new SaveAllTemplatesAsHTMLRequest { Tag = tag ?? "" });
            }
            catch (Exception e)
            {
                mensageDeErro = "GraphicsClient.SaveAllTemplatesAsHTML" + ConfigSuite.Internationalization.StringTable.SaveHtml_ClientException + e.Message;

                client = null;

                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.Graphics, mensageDeErro);
            }
        }
    }
}
