/*
 * Builds gRPC channels that present a client certificate loaded from the install's certs folder
 * and check server certificates through one shared callback. CreateGrpcChannel(bool) keeps a
 * single cached channel for the configured server target and rebuilds it when the target changes,
 * and CloseGrpcChannel shuts it down; both replace the field under channelLock. The address-based
 * overload and CreateNewGrpcChannel build uncached channels, with an optional retry policy or HTTP
 * timeout. Remote-tools channels use their own certificate file and callback, and every validation
 * callback funnels into ValidateCertificate.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ConfigSuite;
using ConfigSuite.RuntimeConfiguration;
using Configuration = ConfigSuite.Configuration;
using Grpc.Net.Client;
using Grpc.Net.Client.Configuration;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Kernel.Helpers
{
    public abstract partial class GrpcCertificateHelper
    {
        /// <summary>
        /// This field is read without the lock in CreateGrpcChannel(bool). It is replaced or
        /// cleared only under channelLock.
        /// </summary>
        private static GrpcChannel channel = null;
        private static readonly object channelLock = new object();
        /// <summary>
        /// retry matters only when a new channel is built. A cached channel with a matching target
        /// is returned unchanged, whatever retry is.
        /// </summary>
        public static GrpcChannel CreateGrpcChannel(bool retry = false)
        {
            var target = GetServerTarget();
            // This test runs outside the lock. Inside the lock, any existing channel is disposed
            // without checking it again before the new one is assigned.
            if (channel == null || channel.Target != target)
            {
                var address = "https://" + target + "/";
                lock (channelLock)
                {
                    if (channel != null)
                    {
                        channel.Dispose();
                    }
                    channel = CreateGrpcChannel(address, retry);
                }
            }
            return channel;
        }

        /// <summary>
        /// Never reads or replaces the cached channel, so the caller owns the returned instance.
        /// </summary>
        public static GrpcChannel CreateNewGrpcChannel(TimeSpan timeout)
        {
            var text = GetServerTarget();
            return CreateGrpcChannel("https://" + text + "/", retry: false, timeout);
        }

        /// <summary>
        /// The host is localhost when Program.IsLocal is set and Program.RemoteIP otherwise. The
        /// port always comes from the configured gRPC server port, and no scheme is included; this
        /// string is compared with the cached channel's Target.
        /// </summary>
        private static string GetServerTarget()
        {
            if (Program.IsLocal)
            {
                return "localhost:" + Configuration.SmartViewPorts.GrpcServerPort;
            }
            return Program.RemoteIP + ":" + Configuration.SmartViewPorts.GrpcServerPort;
        }

        public static void CloseGrpcChannel()
        {
            lock (channelLock)
            {
                if (channel != null)
                {
                    // Waits up to 60000 ms (one minute) for a graceful shutdown and swallows any
                    // timeout or exception. The finally block still disposes the channel and
                    // clears the field, so the next CreateGrpcChannel call builds a fresh channel.
                    Task task = channel.ShutdownAsync();
                    try
                    {
                        task.Wait(60000);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        channel.Dispose();
                        channel = null;
                    }
                }
            }
        }

        public static GrpcChannel CreateGrpcChannel(string address, bool retry = false, TimeSpan? timeout = null)
        {
            MethodConfig methodConfig = null;
            // With retry on, every method (MethodName.Default) gets at most 3 attempts in total,
            // retried only on Unavailable. The backoff ceiling starts at 1 s, grows by 1.5 and is
            // capped at 5 s, so the ceilings are 1 s and then 1.5 s before the second and third
            // attempts.
            if (retry)
            {
                methodConfig = new MethodConfig
                {
                    Names =
                {
                    MethodName.Default
                },
                    RetryPolicy = new RetryPolicy
                    {
                        MaxAttempts = 3,
                        InitialBackoff = TimeSpan.FromSeconds(1.0),
                        MaxBackoff = TimeSpan.FromSeconds(5.0),
                        BackoffMultiplier = 1.5,
                        RetryableStatusCodes =
                    {
                        Grpc.Core.StatusCode.Unavailable
                    }
                    }
                };
            }
            // Null send and receive size limits remove the message size caps. The service config
            // is attached only when a retry policy exists.
            return GrpcChannel.ForAddress(address, new GrpcChannelOptions
            {
                HttpClient = CreateHttpClient(timeout),
                ServiceConfig = ((methodConfig != null) ? new ServiceConfig
                {
                    MethodConfigs =
            {
                methodConfig
            }
                } : null),
                MaxSendMessageSize = null,
                MaxReceiveMessageSize = null
            });
        }

        public static GrpcChannel CreateGrpcChannelInsecure()
        {
            var httpClientHandler = new HttpClientHandler();
            httpClientHandler.ServerCertificateCustomValidationCallback = ValidateGrpcServerCertificate;
            return GrpcChannel.ForAddress("https://192.168.1.123:5002", new GrpcChannelOptions
            {
                HttpHandler = httpClientHandler
            });
        }

        /// <summary>
        /// Loads the client certificate file again on every call, so each channel gets its own
        /// handler and HttpClient. A null timeout leaves HttpClient's default of 100 seconds.
        /// </summary>
        private static HttpClient CreateHttpClient(TimeSpan? c = null)
        {
            var filename = Paths.AppendInstallPath("certs" + Path.DirectorySeparatorChar + "SmartViewGrpcClient.pfx");
            var httpClientHandler = new HttpClientHandler();
            var certificate = new X509Certificate2(filename, "<certificate-password>");
            httpClientHandler.ClientCertificates.Add(certificate);
            httpClientHandler.ServerCertificateCustomValidationCallback = ValidateGrpcServerCertificate;
            var httpClient = new HttpClient(httpClientHandler);
            if (c.HasValue)
            {
                httpClient.Timeout = c.Value;
            }

            return httpClient;
        }


        public static GrpcChannel CreateRemoteToolsChannel(string ip, int port)
        {
            return GrpcChannel.ForAddress(string.Format("https://{0}:{1}", ip, port), new GrpcChannelOptions
            {
                HttpClient = CreateHttpClientRemoteTools(),
                MaxSendMessageSize = null,
                MaxReceiveMessageSize = null
            });
        }

        /// <summary>
        /// Applies no timeout and no retry policy. Server certificates are checked by the
        /// remote-tools callback instead of the gRPC one.
        /// </summary>
        public static HttpClient CreateHttpClientRemoteTools()
        {
            string filename = Paths.AppendInstallPath("certs\\RemoteToolsClient.pfx");
            var httpClientHandler = new HttpClientHandler();
            var certificate = new X509Certificate2(filename, "<certificate-password>");
            httpClientHandler.ClientCertificates.Add(certificate);
            httpClientHandler.ServerCertificateCustomValidationCallback = ValidateRemoteToolsServerCertificate;
            return new HttpClient(httpClientHandler);
        }

        private static bool ValidateRemoteToolsServerCertificate(object _, object cert, object chain, SslPolicyErrors errors)
        {
            return ValidateCertificate(cert, chain, errors, "RemoteToolsService");
        }

        public static bool ValidationRemoteToolsClientCertificate(X509Certificate2 certificate, X509Chain certChain, SslPolicyErrors sslErrors)
        {
            return ValidateCertificate(certificate, certChain, sslErrors, "RemoteToolsClient");
        }

        private static bool ValidateGrpcServerCertificate(object _, object cert, object chain, SslPolicyErrors errors)
        {
            return ValidateCertificate(cert, chain, errors, "GrpcServer");
        }

        public static bool ValidationClientCertificate(X509Certificate2 certificate, X509Chain certChain, SslPolicyErrors sslErrors)
        {
            return ValidateCertificate(certificate, certChain, sslErrors, "GrpcClient");
        }

        /// <summary>
        /// Accepts anything the platform already validated. Otherwise it accepts only a self-signed
        /// certificate: the chain must report UntrustedRoot as its only status, subject and issuer
        /// must match as raw bytes, and the subject's simple name and e-mail name must equal fixed
        /// values. endPointName does not affect the result.
        /// </summary>
        private static bool ValidateCertificate(object cert, object chain, SslPolicyErrors sslPolicyErrors, object endPointName)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            var certificate = (X509Certificate2)cert;
            var certificateChain = (X509Chain)chain;
            // A chain with zero status entries, or with more than one, is rejected, so an
            // untrusted root must be the only chain problem.
            if (certificateChain.ChainStatus.Length != 1)
            {
                return false;
            }
            // This string check applies when a name-mismatch or missing-certificate flag is set.
            // When chain errors are the only error, it is skipped and the raw-byte comparison
            // below still enforces self-signing.
            if (sslPolicyErrors != SslPolicyErrors.RemoteCertificateChainErrors && certificate.Subject != certificate.Issuer)
            {
                return false;
            }
            if (certificateChain.ChainStatus[0].Status != X509ChainStatusFlags.UntrustedRoot)
            {
                return false;
            }
            if (!certificate.SubjectName.RawData.SequenceEqual(certificate.IssuerName.RawData))
            {
                return false;
            }
            // The subject's common name and then its e-mail name must both match exactly, so a
            // self-signed certificate with any other identity fails.
            if (certificate.GetNameInfo(X509NameType.SimpleName, forIssuer: false) != "Quamelin")
            {
                return false;
            }
            return certificate.GetNameInfo(X509NameType.EmailName, forIssuer: false) == "info@quamelin.example";
        }
    }
}
