/*
 * Wraps each remote call of the rule-based-system gRPC service in a static method that sends one
 * request and turns the reply into a plain int or list. All methods share one lazily built client
 * through the Client property, and any exception clears it so the following call builds a fresh
 * channel. Failures are logged and reported as -1, or as null for GetAssertions, instead of being
 * thrown, so callers must check the return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ConfigSuite.ProjectSettings;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

using Kernel.Helpers;

using GrpcProto.Protos;
using static GrpcProto.Protos.RuleBasedSystem;

using Grpc.Net.Client;

using static Kernel.Messages.RuntimeSource;

namespace Kernel.AppClient
{
    public class RuleBasedSystemClient
    {
        /// <summary>
        /// Builds the client on first use from a channel made by GrpcCertificateHelper with false
        /// as its only argument. It hands back that same instance until a failed call clears the
        /// field.
        /// </summary>
        public static GrpcProto.Protos.RuleBasedSystem.RuleBasedSystemClient Client
        {
            get
            {
                if (null == client)
                {
                    client =
                        new GrpcProto.Protos.RuleBasedSystem.RuleBasedSystemClient(
                            GrpcCertificateHelper.CreateGrpcChannel(false));
                }

                return client;
            }
        }

        static GrpcProto.Protos.RuleBasedSystem.RuleBasedSystemClient client; // Cached client, dropped after a failed call

        /// <summary>
        /// Resets the gRPC client on failure so the next call creates a new channel
        /// </summary>
        public static int RunFlowchart(string ruleSetName)
        {
            int retValue = 0;
            try
            {
                // The synchronous call blocks until the server replies, and the reply's Result
                // value is returned unchanged; 0 is only the starting value and -1 marks a caught
                // exception.
                retValue = Client.RunFlowchart(
                    new RunFlowchartRequest() { FlowchartName = ruleSetName }).Result;
            }
            catch (Exception e)
            {
                client = null;
                RuntimeLogger.Log(MessageSeverity.Failure, RuleBasedSystemAdvanced,
                    "RuleBasedSystemClient.RunFlowchart exception:" + e.Message);
                // A server reply of -1 comes back to the caller in the same form as this failure
                // code, so the two cannot be told apart from the return value alone.
                retValue = -1;
            }

            return retValue;
        }

        /// <summary>
        /// Resets the gRPC client on failure so the next call creates a new channel
        /// </summary>
        public static int RunAllFlowcharts(string ruleSetName)
        {
            var retValue = 0;
            try
            {
                // Protobuf string setters reject null, so a null rule-set name is sent as an empty
                // string rather than throwing.
                retValue = Client.RunAllFlowcharts(
                    new RunAllFlowchartsRequest { RuleSetName = ruleSetName ?? "" }).Result;
            }
            catch (Exception e)
            {
                client = null;
                RuntimeLogger.Log(MessageSeverity.Failure, RuleBasedSystemAdvanced,
                    "RuleBasedSystemClient.RunAllFlowcharts exception:" + e.Message);
                retValue = -1;
            }

            return retValue;
        }


        /// <summary>
        /// Resets the gRPC client on failure so the next call creates a new channel
        /// </summary>
        public static int StopFlowchart(string ruleSetName)
        {
            int retValue = 0;
            try
            {
                // Unlike the two methods that act on all flowcharts, the name is not
                // null-coalesced here, so a null name throws in the setter and ends in the catch
                // with -1 and a cleared client.
                retValue = Client.StopFlowchart(new StopFlowchartRequest() { FlowchartName = ruleSetName })
                    .Result;
            }
            catch (Exception e)
            {
                client = null;
                RuntimeLogger.Log(MessageSeverity.Failure, RuleBasedSystemAdvanced,
                    "RuleBasedSystemClient.StopFlowchart exception:" + e.Message);
                retValue = -1;
            }

            return retValue;
        }


        /// <summary>
        /// Resets the gRPC client on failure so the next call creates a new channel
        /// </summary>
        public static int StopAllFlowcharts(string ruleSetName)
        {
            var retValue = 0;
            try
            {
                retValue = Client.StopAllFlowcharts(new StopAllFlowchartsRequest { RuleSetName = ruleSetName ?? "" })
                    .Result;
            }
            catch (Exception e)
            {
                client = null;
                RuntimeLogger.Log(MessageSeverity.Failure, RuleBasedSystemAdvanced,
                    "RuleBasedSystemClient.StopAllFlowcharts exception:" + e.Message);
                retValue = -1;
            }

            return retValue;
        }


        /// <summary>
        /// Resets the gRPC client on failure so the next call creates a new channel
        /// </summary>
        public static int ResetAssertions(string ruleSetName)
        {
            int retValue = 0;
            try
            {
                // A null rule-set name reaches the catch in the same way before any request is
                // sent.
                retValue = Client
                    .ResetAssertions(new ResetAssertionsRequest() { RuleSetName = ruleSetName }).Result;
            }
            catch (Exception e)
            {
                client = null;
                RuntimeLogger.Log(MessageSeverity.Failure, RuleBasedSystemAdvanced,
                    "RuleBasedSystemClient.ResetAssertions exception:" + e.Message);
                retValue = -1;
            }

            return retValue;
        }


        /// <summary>
        /// Resets the gRPC client on failure so the next call creates a new channel
        /// </summary>
        public static int InsertAssertions(string ruleSetName, List<string> assertions)
        {
            try
            {
                // The repeated Assertions field is filled by adding the whole list, which cannot
                // take null, so a missing list is sent as an empty one instead.
                if (assertions == null)
                {
                    assertions = new List<string>();
                }

                // Returns straight from inside the try, so no retValue local is needed, and the
                // catch supplies -1.
                return Client.InsertAssertions(
                        new InsertAssertionsRequest() { RuleSetName = ruleSetName, Assertions = { assertions } })
                    .Result;
            }
            catch (Exception e)
            {
                client = null;
                RuntimeLogger.Log(MessageSeverity.Failure, RuleBasedSystemAdvanced,
                    "RuleBasedSystemClient.InsertAssertions exception:" + e.Message);
                return -1;
            }
        }


        /// <summary>
        /// Resets the gRPC client on failure so the next call creates a new channel
        /// </summary>
        public static int DeleteAssertions(string ruleSetName, List<string> assertions)
        {
            try
            {
                // Same null handling as InsertAssertions: a null list becomes an empty one, so the
                // server receives a delete request with no assertions.
                if (assertions == null)
                {
                    assertions = new List<string>();
                }

                return Client.DeleteAssertions(
                        new DeleteAssertionsRequest() { RuleSetName = ruleSetName, Assertions = { assertions } })
                    .Result;
            }
            catch (Exception e)
            {
                client = null;
                RuntimeLogger.Log(MessageSeverity.Failure, RuleBasedSystemAdvanced,
                    "RuleBasedSystemClient.DeleteAssertions exception:" + e.Message);
                return -1;
            }
        }


        /// <summary>
        /// Resets the gRPC client on failure so the next call creates a new channel
        /// </summary>
        public static int DeleteAssertionsContaining(string ruleSetName, string filter)
        {
            int retValue = 0;
            try
            {
                // The filter goes to the server as given; which assertions count as containing it
                // is decided on the server side.
                retValue = Client.DeleteAssertionsContaining(new DeleteAssertionsContainingRequest()
                {
                    RuleSetName = ruleSetName, Filter = filter
                }).Result;
            }
            catch (Exception e)
            {
                client = null;
                RuntimeLogger.Log(MessageSeverity.Failure, RuleBasedSystemAdvanced,
                    "RuleBasedSystemClient.DeleteAssertionsContaining exception:" + e.Message);
                retValue = -1;
            }

            return retValue;
        }

        public static List<string> GetAssertions(string ruleSetName)
        {
            try
            {
                // ToList copies the repeated reply field into a new List that the caller may
                // change without touching the reply. An empty reply gives an empty list, not null.
                return Client.GetAssertions(new GetAssertionsRequest() { RuleSetName = ruleSetName })
                    .Result.ToList();
            }
            catch (Exception e)
            {
                // Failure is signalled here by null rather than -1. A null result therefore means
                // the call failed, while an empty list is a successful call that returned nothing.
                client = null;
                RuntimeLogger.Log(MessageSeverity.Failure, RuleBasedSystemAdvanced,
                    "RuleBasedSystemClient.GetAssertions exception:" + e.Message);
                return null;
            }
        }
    }
}
