/*
 * Keeps at most one MQTT client. ConnectMQTT drops any previous client, builds a new one whose
 * received messages are forwarded through SomeEvent, and stores it only once the broker accepts
 * the connection. Subscrive and SendMessage use the stored client and return false when there is
 * none or it is disconnected. Every network call goes through Run, which blocks the caller for up
 * to the timeout and turns any exception into false.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Protocol;
using Xamarin.Forms;

[assembly: Dependency(typeof(Draderex.Droid.MqttDroid))]
namespace Draderex.Droid
{
    /// <summary>
    /// MQTT to the gateway's broker with MQTTnet: port 1883, no credentials, a client id of its
    /// own. Each call returns when the broker has answered (or failed); each message received on a
    /// subscribed topic raises SomeEvent with MqttEventArgs holding its text (UTF-8).
    /// </summary>
    public class MqttDroid : InterfaceMQTT
    {
        const int Port = 1883;
        /// <summary>
        /// The same five seconds serve as the connect timeout in the client options and as the
        /// cancellation limit in Run.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        IMqttClient Client;

        public event EventHandler SomeEvent;

        public void OnSomeEvent(EventArgs e)
        {
            SomeEvent?.Invoke(this, e);
        }

        public Boolean ConnectMQTT(String IpAddress)
        {
            // Any previous client is dropped first, so after a false return Client is null rather
            // than a stale session.
            DisconnectMQTT();
            if (String.IsNullOrEmpty(IpAddress))
                return false;
            IMqttClient client = new MqttClientFactory().CreateMqttClient();
            client.ApplicationMessageReceivedAsync += e =>
            {
                OnSomeEvent(new MqttEventArgs(e.ApplicationMessage.ConvertPayloadToString()));
                return Task.CompletedTask;
            };
            // The client id is "draderex-" plus the first 12 hex digits of a new GUID, so each
            // connection uses a fresh id.
            MqttClientOptions options = new MqttClientOptionsBuilder()
                .WithTcpServer(IpAddress, Port)
                .WithClientId("draderex-" + Guid.NewGuid().ToString("N").Substring(0, 12))
                .WithCleanSession()
                .WithTimeout(Timeout)
                .Build();
            // The client was never stored in Client, so on failure it is disposed here.
            if (!Run(c => client.ConnectAsync(options, c)))
            {
                client.Dispose();
                return false;
            }
            Client = client;
            return true;
        }

        public Boolean DisconnectMQTT()
        {
            IMqttClient client = Client;
            // Client is cleared before any network call, so later calls see no session even if the
            // disconnect itself fails.
            Client = null;
            if (client == null)
                return true;
            // A client that has already lost its connection counts as disconnected without
            // contacting the broker.
            bool done = !client.IsConnected || Run(c => client.DisconnectAsync(new MqttClientDisconnectOptionsBuilder().Build(), c));
            client.Dispose();
            return done;
        }

        public Boolean Subscrive(string Topic)
        {
            IMqttClient client = Client;
            return client != null && client.IsConnected
                && Run(c => client.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter(Topic, MqttQualityOfServiceLevel.AtLeastOnce).Build(), c));
        }

        public Boolean SendMessage(string Topic, string Message)
        {
            // A null message is sent as an empty payload.
            return SendMessage(Topic, Encoding.UTF8.GetBytes(Message ?? ""));
        }

        public Boolean SendMessage(string Topic, byte[] Message)
        {
            IMqttClient client = Client;
            if (client == null || !client.IsConnected)
                return false;
            MqttApplicationMessage message = new MqttApplicationMessageBuilder()
                .WithTopic(Topic)
                .WithPayload(Message)
                .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                .Build();
            return Run(c => client.PublishAsync(message, c));
        }

        /// <summary>
        /// Runs one client call off the calling thread and waits for it; false when it fails or
        /// takes longer than the timeout.
        /// </summary>
        static bool Run(Func<CancellationToken, Task> call)
        {
            try
            {
                using (CancellationTokenSource cancel = new CancellationTokenSource(Timeout))
                {
                    // Task.Run starts the call on the thread pool, so blocking on GetResult does
                    // not wait on the caller's synchronization context. After Timeout the token
                    // cancels the call; the resulting exception lands in the catch and gives
                    // false.
                    Task.Run(() => call(cancel.Token)).GetAwaiter().GetResult();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
