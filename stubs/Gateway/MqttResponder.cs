// Stands in for the BLL mini gateway: its MQTT side, a client of the broker that takes the app's circadian and scheduler commands and publishes the answers.
using System;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Protocol;

namespace Gateway
{
    /// <summary>
    /// Subscribes the circadian and scheduler Tx topics (where the app publishes) and answers on
    /// the matching Rx topics (which the app subscribes). Messages are handled one at a time in the
    /// order they arrive; the trailing "\n\r" of the app's commands is dropped. It keeps
    /// reconnecting while the broker is away.
    /// </summary>
    public class MqttResponder
    {
        readonly GatewayOptions options;
        readonly CircadianService circadian;
        readonly SchedulerService scheduler;
        readonly Channel<(string Topic, string Text)> inbox = Channel.CreateUnbounded<(string, string)>();
        readonly TaskCompletionSource<bool> subscribed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        IMqttClient client;

        public MqttResponder(GatewayOptions options, CircadianService circadian, SchedulerService scheduler)
        {
            this.options = options;
            this.circadian = circadian;
            this.scheduler = scheduler;
        }

        /// <summary>
        /// Completes when the topics are subscribed the first time.
        /// </summary>
        public Task Subscribed => subscribed.Task;

        public void Start(CancellationToken cancel)
        {
            client = new MqttClientFactory().CreateMqttClient();
            client.ApplicationMessageReceivedAsync += e =>
            {
                string text = Encoding.UTF8.GetString(e.ApplicationMessage.Payload);
                inbox.Writer.TryWrite((e.ApplicationMessage.Topic, text));
                return Task.CompletedTask;
            };
            client.DisconnectedAsync += e =>
            {
                if (!cancel.IsCancellationRequested && e.ClientWasConnected)
                {
                    Log.Write("MQTT", "disconnected from the broker");
                }
                return Task.CompletedTask;
            };
            _ = Task.Run(() => KeepConnectedAsync(cancel));
            _ = Task.Run(() => AnswerAsync(cancel));
        }

        async Task KeepConnectedAsync(CancellationToken cancel)
        {
            MqttClientOptions clientOptions = new MqttClientOptionsBuilder()
                .WithTcpServer(options.MqttHost, options.MqttPort)
                .WithClientId("bll-mini-gateway-" + Guid.NewGuid().ToString("N").Substring(0, 8))
                .WithCleanSession()
                .Build();
            bool reported = false;
            while (!cancel.IsCancellationRequested)
            {
                if (!client.IsConnected)
                {
                    try
                    {
                        await client.ConnectAsync(clientOptions, cancel);
                        MqttClientSubscribeOptions subscribe = new MqttClientSubscribeOptionsBuilder()
                            .WithTopicFilter(options.CircadianTx, MqttQualityOfServiceLevel.AtLeastOnce)
                            .WithTopicFilter(options.SchedulerTx, MqttQualityOfServiceLevel.AtLeastOnce)
                            .Build();
                        await client.SubscribeAsync(subscribe, cancel);
                        Log.Write("MQTT", "connected to " + options.MqttHost + ":" + options.MqttPort + ", subscribed " + options.CircadianTx + " and " + options.SchedulerTx);
                        subscribed.TrySetResult(true);
                        reported = false;
                    }
                    catch (Exception ex) when (!cancel.IsCancellationRequested)
                    {
                        // Said once an outage; it retries every second.
                        if (!reported)
                        {
                            Log.Write("MQTT", "broker not reachable (" + ex.Message + "), retrying");
                            reported = true;
                        }
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
                try
                {
                    await Task.Delay(1000, cancel);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
            }
            try
            {
                await client.DisconnectAsync(new MqttClientDisconnectOptionsBuilder().Build(), CancellationToken.None);
            }
            catch (Exception)
            {
            }
        }

        async Task AnswerAsync(CancellationToken cancel)
        {
            try
            {
                await foreach ((string topic, string text) in inbox.Reader.ReadAllAsync(cancel))
                {
                    string command = text.TrimEnd('\n', '\r');
                    Log.Write("MQTT", "<- " + topic + " " + command);
                    string answer = null;
                    string answerTopic = null;
                    try
                    {
                        if (topic == options.CircadianTx)
                        {
                            answer = circadian.Handle(command);
                            answerTopic = options.CircadianRx;
                        }
                        else if (topic == options.SchedulerTx)
                        {
                            answer = scheduler.Handle(command);
                            answerTopic = options.SchedulerRx;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write("MQTT", "command failed: " + ex.Message);
                    }
                    if (answer != null)
                    {
                        try
                        {
                            await client.PublishStringAsync(answerTopic, answer, MqttQualityOfServiceLevel.AtLeastOnce, false, cancel);
                            Log.Write("MQTT", "-> " + answerTopic + " " + answer);
                        }
                        catch (Exception ex) when (!cancel.IsCancellationRequested)
                        {
                            Log.Write("MQTT", "answer not sent: " + ex.Message);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
