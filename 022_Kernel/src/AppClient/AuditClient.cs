/*
 * Reads audit rows through one lazily created, process-wide gRPC client and converts the reply
 * items into nested object lists. On any failure it drops the shared client, so the next access
 * builds a new channel, logs the error and returns an empty list.
 */
using System.Collections.Generic;
using ConfigSuite.ProjectSettings.LogLevel;
using GrpcProto.Protos;
using Kernel.Helpers;
using Kernel.Messages;
using ServiceCommonTypes;
using System;
using System.Linq;

namespace Kernel.AppClient;

public class AuditClient
{
    private static GrpcProto.Protos.Audit.AuditClient s_Client;

    public AuditClient()
    {
        GrpcCertificateHelper.SetPinnedCertificate();
        GrpcProtobufHelper.LoadGrpcAddress();
    }

    public static GrpcProto.Protos.Audit.AuditClient Client
    {
        get
        {
            if (s_Client == null)
            {
                s_Client = new GrpcProto.Protos.Audit.AuditClient(GrpcCertificateHelper.CreateGrpcChannel(false));
            }

            return s_Client;
        }
    }

    public static List<List<object>> Read(string columns, string filter)
    {
        try
        {
            return ProtobufConverter.ConvertAuditValues(
            Client
                .ReadAudit(new ReadAuditRequest {Columns = columns, Filter = filter})
                .Items.ToList()
        );
        }
        catch (Exception ex)
        {
            s_Client = null;
            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Audit, "AuditClient.Read exception:" + ex.Message);
        }

        // Callers cannot tell a failed read from an empty result, because both give an empty outer
        // list.
        return new List<List<object>>();
    }

}
