using ConfigSuite.ProjectSettings;
using Grpc.Core;
using GrpcProto.Protos;
using static GrpcProto.Protos.Drivers;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using TagIntegrationItem = Kernel.Helpers.Drivers.TagIntegrationItem;
using System;
using System.Collections.Generic;
using System.Linq;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Logger = Kernel.Helpers.Logger;
using ConfigurationItem = GrpcProto.Protos.ConfigurationItem;

#pragma warning disable IDE0130

namespace Kernel.AppClient
{
    /// <summary>
    /// Helper para cliente GRPC para Drivers
    /// </summary>
    public abstract class DriversClientHelper
    {
        /// <summary>
        /// Cliente GRPC
        /// </summary>
        private static DriversClient? grpcClient;
        /// <summary>
        /// Cliente GRPC
        /// </summary>
        public static DriversClient Client => grpcClient != null && (AppSettings.Settings.tempSettings.checkOwmId == 1) ? grpcClient : grpcClient = new DriversClient(GrpcCertificateHelper.CreateGrpcChannel());

        #region ========================= MÉTODOS AUXILIARES (HELPERS) ==============================================
        /// <summary>
        /// Cria um driver de comunicação
        /// </summary>
        /// <param name="channelName">Nome do canal</param>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <param name="configurations">Configurações do canal de comunição</param>
        /// <returns></returns>
        public static bool Create(string channelName, string docName, string type, Dictionary<string, string> configurations)
        {
            try
            {
                // Configuration pairs are converted before the client is fetched, so a conversion
                // failure also resets the cached client.
                List<ConfigurationItem> configuracoes = ProtobufConverter.ConvertDicToConfigurationItem(configurations);
                DriversClient client = Client;
                // The absolute deadline is 10 s from now in UTC; after that the call throws and
                // the catch returns false, so callers cannot tell a timeout from a refusal by the
                // server.
                CreateDriverResponse reply = client.CreateDriver(new CreateDriverRequest { ChannelName = channelName, DocName = docName, Type = type, Config = { configuracoes } }, deadline: DateTime.UtcNow.AddMilliseconds(10000));
                return reply.HasCreated;
            }
            catch (Exception ex)
            {
                // Clearing the cached client makes the next access to Client build a new channel,
                // so one failed call does not leave every later call bound to a broken channel.
                grpcClient = null;
                Logger.Log(MessageSeverity.Error, ex, "DriversClientHelper.Create");
                return false;
            }
        }

        /// <summary>
        /// Exclui um driver de comunição do banco de dados
        /// </summary>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <returns></returns>
        public static bool Delete(string docName, string type)
        {
            bool status = false;
            try
            {
                DriversClient client = Client;
                // The result is assigned inside try; the catch forces it back to false so any
                // failure reports not deleted.
                DeleteDriverResponse reply = client.DeleteDriver(new DeleteDriverRequest { DocName = docName, Type = type }, deadline: DateTime.UtcNow.AddMilliseconds(10000));
                status = reply.HasDeleted;

            }
            catch (Exception ex)
            {
                grpcClient = null;
                // Logged without an explicit severity, unlike Create.
                Logger.Log(ex, "DriversClientHelper.Delete");
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Adiciona tag a um dispositivo em um canal silenciosamente (sem gerar log de erros)
        /// </summary>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <param name="configurations">Tags a serem incluidas : dictionario <dispositivo,<tag={propiedade,valor}>></param>
        /// <param name="overwrite">Opcional, se true, sobre escreve a tag existente, se false cancela a escrita</param>
        /// <returns></returns>
        public static bool AppendTagsQuiet(string docName, string type, Dictionary<string, Dictionary<string, string>> configurations, bool overwrite = false)
        {
            try
            {
                // A null map is replaced by an empty one so the converter and the repeated field
                // get a valid collection, and the request is still sent with no tags.
                if (configurations == null) { configurations = new Dictionary<string, Dictionary<string, string>>(); }

                List<AppendTagsDriverProto> configuracoes = ProtobufConverter.ConvertDicToAppendTagsDriverProto(configurations);
                DriversClient client = Client;
                AppendTagsDriverResponse reply = client.AppendTagsDriver(new AppendTagsDriverRequest { DocName = docName, Type = type, Config = { configuracoes }, Overwrite = overwrite }, deadline: DateTime.UtcNow.AddMilliseconds(10000));
                return (reply.HasAppended);
            }
            catch
            {
                grpcClient = null;
                return false;
            }
        }

        /// <summary>
        /// Adiciona tag a um dispositivo em um canal.
        /// </summary>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <param name="configurations">Tags a serem incluidas : dictionario <dispositivo,<tag={propiedade,valor}>></param>
        /// <param name="overwrite">Opcional, se true, sobre escreve a tag existente, se false cancela a escrita</param>
        /// <returns></returns>
        public static bool AppendTags(string docName, string type, Dictionary<string, Dictionary<string, string>> configurations, bool overwrite = false)
        {
            try
            {
                // Same null handling as AppendTagsQuiet: the request is sent with an empty tag set
                // rather than failing locally.
                if (configurations == null) { configurations = new Dictionary<string, Dictionary<string, string>>(); }

                List<AppendTagsDriverProto> configuracoes = ProtobufConverter.ConvertDicToAppendTagsDriverProto(configurations);
                DriversClient client = Client;
                AppendTagsDriverResponse reply = client.AppendTagsDriver(new AppendTagsDriverRequest { DocName = docName, Type = type, Config = { configuracoes }, Overwrite = overwrite }, deadline: DateTime.UtcNow.AddMilliseconds(10000));
                return (reply.HasAppended);
            }
            catch (Exception ex)
            {
                grpcClient = null;
                Logger.Log(MessageSeverity.Error, ex, "DriversClientHelper.AppendTags");
                return false;
            }
        }

        /// <summary>
        /// Remove tag de um driver pelo cliente web
        /// </summary>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <param name="tags">Lista com os caminho para as tags a serem excluidas</param>
        /// <returns></returns>
        public static bool RemoveTags(string docName, string type, List<string> tags)
        {
            try
            {
                DriversClient client = Client;
                // Adding a null list to a repeated protobuf field throws, so a null tags list ends
                // in the catch and returns false.
                RemoveTagsDriverResponse reply = client.RemoveTagsDriver(new RemoveTagsDriverRequest { DocName = docName, Type = type, Tags = { tags } }, deadline: DateTime.UtcNow.AddMilliseconds(10000));
                return (reply.HasRemoved);
            }
            catch (Exception ex)
            {
                grpcClient = null;
                Logger.Log(MessageSeverity.Error, ex, "DriversClientHelper.RemoveTags");
                return false;
            }
        }

        /// <summary>
        /// Habilita para que a tag docName esteja pesquisando sempre que alguém fizer a primeira leitura
        /// </summary>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <param name="enable">Habilita ou desabilita o modo triggeronread </param>
        /// <param name="tag">Se vazio aplica-se para todas as tags aplica-se a tag expecificada, caso contrário</param>
        /// <returns></returns>
        public static bool SetTriggerOnRead(string docName, string type, bool enable, string tag)
        {
            bool status = false;
            try
            {
                DriversClient client = Client;
                // Null becomes an empty string because protobuf string fields reject null; the
                // empty tag applies the setting to every tag of the driver.
                SetTriggerOnReadResponse reply = client.SetTriggerOnRead(new SetTriggerOnReadRequest { DocName = docName, Type = type, Enable = enable, Tag = (tag == null) ? "" : tag }, deadline: DateTime.UtcNow.AddMilliseconds(10000));
                status = reply.HasSetted;
            }
            catch (Exception ex)
            {
                grpcClient = null;
                Logger.Log(ex, "DriversClientHelper.SetTriggerOnRead");
                status = false;
            }
            return status;
        }

        /// <summary>
        /// DEPRECIADO
        /// Seta o tempo de refresh para tags desse driver
        /// </summary>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <param name="enable">Se habilitado, as tags entrarão em um grupo próprio com o timing configurado, se não habilitado entrará no grupo global</param>
        /// <param name="time">Tempo de refresh em ms</param>
        /// <returns></returns>
        public static bool SetRefreshTimeOnRead(string docName, string type, bool enable, int time)
        {
            bool status = false;
            try
            {
                DriversClient client = Client;
                // Time is sent as given, in ms, with no range check on this side.
                SetRefreshTimeOnReadResponse reply = client.SetRefreshTimeOnRead(new SetRefreshTimeOnReadRequest { DocName = docName, Type = type, Enable = enable, Time = time }, deadline: DateTime.UtcNow.AddMilliseconds(10000));
                status = reply.HasSetted;
            }
            catch (Exception ex)
            {
                grpcClient = null;
                Logger.Log(ex, "DriversClientHelper.SetRefreshTimeOnRead");
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Habilita que um ou mais driver tenha suas tags escritas
        /// </summary>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <param name="enable">Habilita ou desabilita o modo triggeronwrite</param>
        /// <param name="tag">Se vazio aplica-se para todas as tags aplica-se a tag exepcificada, caso contrário</param>
        /// <returns></returns>
        public static bool SetTriggerOnWrite(string docName, string type, bool enable, string tag)
        {
            bool status = false;
            try
            {
                DriversClient client = Client;
                // Null becomes an empty string for the same reason as in SetTriggerOnRead; the
                // empty tag targets all tags.
                SetTriggerOnWriteResponse reply = client.SetTriggerOnWrite(new SetTriggerOnWriteRequest { DocName = docName, Type = type, Enable = enable, Tag = (tag == null) ? "" : tag }, deadline: DateTime.UtcNow.AddMilliseconds(10000));
                status = reply.HasSetted;
            }
            catch (Exception ex)
            {
                grpcClient = null;
                Logger.Log(ex, "DriversClientHelper.SetTriggerOnWrite");
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Habilita triggeronwrite se a tags estiverem com valor alterado, ou seja, se value == origValue a tag não será enfileirada
        /// </summary>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <param name="enable">Habilita ou desabilita o modo TagChangedOnWrite</param>
        /// <returns></returns>
        public static bool SetTagChangedOnWrite(string docName, string type, bool enable)
        {
            bool status = false;
            try
            {
                DriversClient client = Client;
                // Applies to the whole driver; this request has no per-tag field.
                SetTagChangedOnWriteResponse reply = client.SetTagChangedOnWrite(new SetTagChangedOnWriteRequest { DocName = docName, Type = type, Enable = enable }, deadline: DateTime.UtcNow.AddMilliseconds(10000));
                status = reply.HasSetted;
            }
            catch (Exception ex)
            {
                grpcClient = null;
                Logger.Log(ex, "DriversClientHelper.SetTagChangedOnWrite");
                status = false;
            }
            return status;
        }
        /// <summary>
        /// Obtem o cabeçalho do driver ( ordem das variáveis) é uma compatibilidade para se for um driver que possua cabeçalho(DBF, CSV)
        /// </summary>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <returns></returns>
        public static List<string> GetDriverHeader(string docName, string type)
        {
            try
            {
                DriversClient client = Client;
                // Unlike the mutating calls, this call carries no deadline and can block for as
                // long as the channel allows.
                DriverHeaderReply reply = client.GetDriverHeader(new GetDriverHeaderRequest { DocName = docName, Type = type });
                return reply.Header.ToList();
            }
            catch (Exception ex)
            {
                grpcClient = null;
                Logger.Log(MessageSeverity.Error, ex, "DriversClientHelper.GetDriverHeader");
                // Null, not an empty list, marks a failure here, so callers must check for null
                // before iterating; an empty list means the server answered with no header.
                return null;
            }
        }

        /// <summary>
        /// Obtem o caminho para todas as tags instanciadas no driver
        /// </summary>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <returns></returns>
        public static List<string> GetDriverTagsList(string docName, string type)
        {
            try
            {
                DriversClient client = Client;
                DriverTagsReply reply = client.GetDriverTagsList(new GetDriverTagsListRequest { DocName = docName, Type = type });
                return reply.Tags.ToList();
            }
            catch (Exception ex)
            {
                grpcClient = null;
                Logger.Log(MessageSeverity.Error, ex, "DriversClientHelper.GetDriverTagsList");
                // Null marks a failed call; an empty list is a valid answer meaning the driver has
                // no tags.
                return null;
            }
        }

        /// <summary>
        /// Seta o cabeçalho do driver ( ordem das variáveis) é uma compatibilidade para se for um driver que possua cabeçalho(DBF, CSV)
        /// </summary>
        /// <param name="docName">Caminho do driver</param>
        /// <param name="type">Tipo do driver (DriverEntityType): 0-prime, 1-can, 2-opc, 3-mqtt, 4-uaopc, 5-snap7, 6-pot3, 7-profinet, 8-ethernetip, 9-subsystem, 10-http</param>
        /// <param name="dic">dictionario com a ordem das variáveis e o nome dessas</param>
        /// <returns></returns>
        public static int SetDriverHeaders(string docName, string type, Dictionary<string, string> dic)
        {
            try
            {
                List<ConfigurationItem> configuracoes = ProtobufConverter.ConvertDicToConfigurationItem(dic);
                DriversClient client = Client;
                // No deadline is set here either; the dictionary is sent as ConfigurationItem
                // pairs, as in Create.
                SetDriverHeadersReply reply = client.SetDriverHeaders(new SetDriverHeadersRequest { DocName = docName, Type = type, Infos = { configuracoes } });
                return reply.Status;
            }
            catch (Exception ex)
            {
                grpcClient = null;
                Logger.Log(MessageSeverity.Error, ex, "DriversClientHelper.SetDriverHeaders");
                // -1 is returned on any exception, so callers cannot tell it apart from a server
                // Status of -1.
                return -1;
            }
        }

        /// <summary>
        /// Realiza integração de driverdocument para tagdocument, enfileirando no driverdocument em caso de leitura,
        /// no caso de escrita todos o driver com o nome de integração vão receber a resposta, caso seja necessário
        /// que apenas um driver atualize a tag em método write, é necessário integrar em um dispositivo seja para tag out ou in-out
        /// </summary>
        /// <param name="tagDocument"></param>
        /// <param name="tags">Lista de caminho de tags na forma [TagName,*,comandType]</param>
        /// <param name="driverDocument"></param>
        /// <returns></returns>
        public static int TagIntegration(string tagDocument, List<TagIntegrationItem> tags, string driverDocument)
        {
            try
            {
                // Items are mapped from the Kernel TagIntegrationItem to the GrpcProto type of the
                // same name before sending.
                List<GrpcProto.Protos.TagIntegrationItem> configuracoes = ProtobufConverter.ConvertToTagIntegrationItems(tags);
                DriversClient client = Client;
                // No deadline is set here, so this call can wait indefinitely, unlike Create or
                // Delete.
                var reply = client.TagIntegration(new TagIntegrationRequest { TagDocument = tagDocument, Items = { configuracoes }, DriverPath = driverDocument });
                return reply.Status;
            }
            catch (Exception ex)
            {
                grpcClient = null;
                Logger.Log(MessageSeverity.Error, ex, "DriversClientHelper.TagIntegration");
                // -1 is returned on any exception, as in SetDriverHeaders; otherwise the server's
                // Status is passed through unchanged.
                return -1;
            }
        }
        /// <summary>
        /// Fecha o canal de comunicação GRPC
        /// </summary>
        public static void Close()
        {
            // Only the cached reference is dropped; the next Client access builds a new channel,
            // and the old one is not shut down here.
            grpcClient = null;
        }


        #endregion ========================= MÉTODOS AUXILIARES (HELPERS) ==============================================
    }
}
