/*
 * Manages the gRPC link to the tags server, a self-renewing one-second check timer, a duplex
 * reload registration and property subscriptions. ConnectTagsServer builds the client once and
 * then calls CheckTagsChanges. Each timer tick runs CheckTagsChanged, which on a background task
 * replaces the timer with a new one unless _stoppingServers is set. RegisterReloadTagsClient keeps
 * token sources that UnregisterReloadTagsClient and CloseConnections later cancel, dispose and
 * null. Both also drop m_TagsServer, so a later create or connect builds a fresh client.
 */
namespace Kernel.Clients
{
	using System;
	using System.CodeDom;
	using System.Diagnostics.CodeAnalysis;
	using System.IO.Ports;
	using System.Linq;
	using System.Resources;
	using System.Runtime.CompilerServices;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Xml.Serialization;
	using ConfigSuite;
	using ConfigSuite.ProjectSettings;
	using Engine;
	using GrpcProto.Protos;
	using Grpc.Net.Client;
	using Grpc.Core;
	using Google.Protobuf.WellKnownTypes;
	using Kernel.Helpers;
	using Kernel.Tag;
	using ServiceCommonTypes.Tags;
	using Tag = Kernel.Tag;
using Logger = Kernel.Helpers.Logger;
using ProjectSettings = ConfigSuite.ProjectSettings;
	public partial class TagsClientEngine : AbstractEngine
	{
		/// <summary>
		/// Stops the timer first so no tick runs while the subscriptions, token sources and client
		/// are being torn down.
		/// </summary>
		private void CloseConnections()
		{
			this.StopCheckCommunicationTimer();
			this.ClearSubscriptions();

			if (this.reloadTokenSource != null)
			{
				this.reloadTokenSource.Cancel();
				this.reloadTokenSource.Dispose();
				this.reloadTokenSource = null;
			}
			if (this.reloadClientTokenSource != null)
			{
				this.reloadClientTokenSource.Cancel();
				this.reloadClientTokenSource.Dispose();
				this.reloadClientTokenSource = null;
			}
			if (this.tagsChangedTokenSource != null)
			{
				this.tagsChangedTokenSource.Cancel();
				this.tagsChangedTokenSource.Dispose();
				this.tagsChangedTokenSource = null;
			}
			try
			{
				if (this.m_TagsServer != null)
				{
					// Any failure here, such as an unreachable server, is swallowed so shutdown
					// still completes, but m_TagsServer then stays set.
					this.m_TagsServer.UnregisterClientCallback(new UnregisterClientCallbackRequest(), null, new DateTime?(), new CancellationToken());
					this.m_TagsServer = null;
				}
			}
			catch
			{
			}
		}
		public void RunServers()
		{
			this.ConnectTagsServer();

			// In viewer mode only the tags connection is made, and no file service clients are
			// created.
			if (Tag.ViewerTagManager.IsRunning)
				return;

			if (this.m_FileServiceClients == null)
				this.m_FileServiceClients = new FileServiceClients();
		}

		private void CreateTagsClient()
		{
			// An existing client is reused, so repeated calls never open a second channel.
			if (this.m_TagsServer != null)
				return;

			var channel = GrpcCertificateHelper.CreateGrpcChannel(true);
			this.m_TagsServer = new GrpcProto.Protos.Tags.TagsClient(channel);
		}

		private void ConnectTagsServer()
		{
			try
			{
				// The null check means the change check starts only when this call creates the
				// client, not on every call.
				if (this.m_TagsServer == null)
				{
					this.CreateTagsClient();
					this.CheckTagsChanges();
				}
			}
			catch (Exception ex)
			{
				Logger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, ex, "AppClientEngine.RunServer");
			}
		}

		public void CheckTagsChanged()
		{
			Task.Factory.StartNew(() =>
			{
				try
				{
					if (this._stoppingServers)
						return;

					this.CheckCommunicationTagsIsOnline();
				}
				catch (Exception ex)
				{
					Logger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, ex, "SimulateTags");
				}
			});
		}

		public void CheckCommunicationTagsIsOnline()
		{
			// Disposing before re-creating keeps one live timer at a time; the first tick fires
			// after 1000 ms, then every 1000 ms.
			if (this.m_Timer != null)
			{
				this.m_Timer.Dispose();
				this.m_Timer = null;
			}
			this.m_Timer = new System.Threading.Timer(new TimerCallback(this.OnCheckCommunicationTimerTick), null, 1000, 1000);
		}

		public void StopCheckCommunicationTimer()
		{
			if (this.m_Timer != null)
			{
				this.m_Timer.Dispose();
				this.m_Timer = null;
			}
		}

		private void OnCheckCommunicationTimerTick(object c)
		{
			// The lock object is a string literal, which is interned, so every instance shares it
			// and an overlapping tick returns without waiting.
			if (!Monitor.TryEnter("MonitorCheckCommunicationTagsIsOnline"))
				return;
			try
			{
				if (this._stoppingServers)
					return;

				// Each tick ends up in CheckCommunicationTagsIsOnline, which disposes and
				// re-creates the very timer that raised it.
				this.CheckTagsChanged();
			}
			catch
			{
			}
			finally
			{
				Monitor.Exit("MonitorCheckCommunicationTagsIsOnline");
			}
		}

		public string GetTagNameFromScreenTagName(string screenName)
		{
			// Blocking unary call; with no client the result is null rather than an exception.
			if (this.m_TagsServer != null)
			{
				string name = this.m_TagsServer.GetTagNameFromScreenTagName(new GetTagNameFromScreenTagNameRequest()
				{
					TagName = screenName
				}).TagName;
				return name;
			}
			return null;
		}
		public void RegisterReloadTagsClient(ITagChangedCallback callback)
		{
			try
			{
				// The studio starts no servers on this client: the registration creates it.
				this.CreateTagsClient();
				// Failures inside the task are logged there; the outer catch covers only client
				// creation and starting the task.
				Task.Factory.StartNew(() =>
               {
                   try
                   {
                       ServerHandlerCallback @object = new ServerHandlerCallback(callback);
                       this.reloadClientTokenSource = new CancellationTokenSource();
                       AsyncDuplexStreamingCall<RegisterProjectRequest, RegisterProjectResponse> ac = this.m_TagsServer.RegisterProjectClient(new CallOptions(cancellationToken: new CancellationTokenSource().Token));

                       this.reloadTokenSource = new CancellationTokenSource();

                       // reloadTokenSource is handed to the call so that cancelling it in
                       // UnregisterReloadTagsClient or CloseConnections reaches the running
                       // stream.
                       new ServerUnaryCall(ac, @object, this.reloadTokenSource).Start();
                   }
                   catch (Exception ex)
                   {
                       Logger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, ex, "AppClientEngine.RegisterReloadTagsClient");
                   }
               });
			}
			catch (Exception ex)
			{
				Logger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, ex, "TagsClientEngine.RegisterReloadTagsClient");
			}
		}
		public void UnregisterReloadTagsClient()
		{
			try
			{
				if (this.m_TagsServer != null)
				{
					if (this.reloadTokenSource != null)
					{
						this.reloadTokenSource.Cancel();
						this.reloadTokenSource.Dispose();
						this.reloadTokenSource = null;
					}
					if (this.reloadClientTokenSource != null)
					{
						this.reloadClientTokenSource.Cancel();
						this.reloadClientTokenSource.Dispose();
						this.reloadClientTokenSource = null;
					}
					this.m_TagsServer = null;
				}
			}
			catch (Exception ex)
			{
				Logger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, ex, "TagsClientEngine.UnregisterReloadTagsClient");
			}
		}
		/// <summary>
		/// Properties are only queued; they are sent now only when forceSendProperties is true,
		/// otherwise by a later SendPendingProperties.
		/// </summary>
		public void SubscribeProperty(ITagProperty prop, bool forceSendProperties = false)
		{
			lock (m_PendingItems)
			{
				m_PendingItems.Add(prop);
			}

			if (!forceSendProperties)
				return;
			this.SendPendingProperties();
		}
		public void UnsubscribeProperty(ITagProperty prop)
		{
			string str;
			try
			{
				// Takes the same lock as SubscribeProperty, so queuing and unsubscribing never
				// interleave.
				Monitor.Enter(this.m_PendingItems);
				// Key is the second path segment plus index, upper-cased: a tag named "Area/Pump1"
				// with index 2 gives "PUMP1;2".
				if (prop.Tag is ITag)
					str = string.Format("{0};{1}", ((ITag)prop.Tag).Name.ValueString.Split('/')[1], prop.Index).ToUpper();
				else if (prop.Tag is DynamicVector)
					str = string.Format("{0};{1}", TagManager.GetVectorFullName((DynamicVector)prop.Tag), prop.Index).ToUpper();
				else if (prop.Tag is TagKey)
					str = ((TagKey)prop.Tag).ToString();
				else
					str = "";
				// An unsupported tag kind yields an empty key; returning here still releases the
				// lock in finally.
				if (string.IsNullOrEmpty(str))
					return;
				this.Unsubscribe(str);
			}
			finally
			{
				Monitor.Exit(m_PendingItems);
			}
		}
	}
}
