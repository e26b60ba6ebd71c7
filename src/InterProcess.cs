namespace SYTAREX.Services
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    /// <summary>
    /// This class is used to define the url to a named pipe service.
    /// </summary>
    public static class InterProcess
    {
        #region NetPipe

        /// <summary>
        /// Gets the net pipe base.
        /// </summary>
        public static string NetPipeBase(string server, string database, string host = "localhost")
        {
            host = host.ToLower();
            server = server.ToLower();
            database = database.ToLower();
            
            server = server.Replace("eskw.", "escdb.");

            if ( System.Diagnostics.Debugger.IsAttached )
            {
                database = string.Format("{0}.debug", database);
            }

            return string.Format("net.pipe://{0}/{1}/{2}", host, server, database);
        }

        /// <summary>
        /// Gets the net pipe endpoint address.
        /// </summary>
        public static string NetPipeAddress()
        {
            return "PipeScanBankMessage";
        }

        /// <summary>
        /// Gets the full net pipe uri.
        /// </summary>
        public static string NetPipeUri(string server, string database, string host = "localhost")
        {
            return string.Format("{0}/{1}", NetPipeBase(server, database, host), NetPipeAddress());
        }

        /// <summary>
        /// Create a service host from the given service type.
        /// </summary>
        public static ServiceHost CreateNetServiceHost(string server, string database,  Type serviceType, string host = "localhost")
    {
              string baseAddress = InterProcess.NetPipeBase(server, database, host);
            var serviceHost = new ServiceHost(serviceType, new[] { new Uri(baseAddress) });

            // Define a service endpoint.
            serviceHost.AddServiceEndpoint(
                typeof(INetPipeMessage),
                new NetNamedPipeBinding(),
                InterProcess.NetPipeAddress());

            return serviceHost;
        }

        /// <summary>
        /// Test if a net pipe exists for the given server and database.
        /// </summary>
        public static bool NetPipeExists(string server, string database, string host= "localhost")
        {
            // See if the client responds to the message.
            return SendNetPipeMessage("test", server, database, host);
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        public static bool SendNetPipeMessage(string query, string server, string database, string host = "localhost")
        {
            ChannelFactory<INetPipeMessage> factory = null;
            try
            {
                // use pipe binding to send a message to the server
                string uri = InterProcess.NetPipeUri(server, database, host);
                factory = new ChannelFactory<INetPipeMessage>(
                    new NetNamedPipeBinding(),
                    new EndpointAddress(uri));
                INetPipeMessage channel = factory.CreateChannel();
                channel.SendMessage(query);
                factory.Close();
            }
            catch
            {
                if (factory != null)
                    factory.Abort();
                return false;
            }

            return true;
        }
        #endregion
    }
}
