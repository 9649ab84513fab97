/*
 * Settings object handed to Nsb.Core. Transport, connection string, error queue, outbox and
 * connection-per-device are read from CloudOptionsConfiguration on every access. The remaining
 * settings are plain properties that the caller sets. The constructor starts the routing list
 * empty rather than null.
 */
using Nsb.Core;
using Nsb.Core.Interfaces;
using System.Collections.Generic;

namespace Garbenia.EAC.Utilities.Configuration
{
	public class NsbConfiguration : INsbConfiguration
	{
		public string TransportStr => CloudOptionsConfiguration.NSBTransport;
		public string TransportConnectionStr => CloudOptionsConfiguration.NSBConnectionString;
		public string ErrorQueue => CloudOptionsConfiguration.NSBErrorQueue;
		public bool EnableOutbox => CloudOptionsConfiguration.NSBEnableOutbox;
		public string Endpoint { get; set; }
		public bool MultiInstance { get; set; }
		public bool ConnectionPerDevice => CloudOptionsConfiguration.NSBConnectionPerDevice;
		public bool UseQueueReservations { get; set; }
		public string QueueName { get; set; }
		public bool DelayedRetries { get; set; }
		public int DelayedRetryTime { get; set; }
		public List<RoutingConfiguration> RoutingConfiguration { get; set; }

		public NsbConfiguration()
		{
			RoutingConfiguration = new List<RoutingConfiguration>();
		}
	}
}
