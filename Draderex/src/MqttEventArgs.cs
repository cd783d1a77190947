/*
 * Event arguments carrying a single message string, set once through the constructor.
 */
using System;

namespace Draderex
{
    public class MqttEventArgs : EventArgs
    {
        //param
        public string _message { get; set; }

        //costruttore
        public MqttEventArgs(string Message)
        {
            _message = Message;
        }
    }
}
