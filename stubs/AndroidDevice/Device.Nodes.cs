// Stand-in for a person's hands on the BLL hardware around the phone (the simulated nodes of Plugin.BLE): a switch's push buttons, an EnOcean switch, a node carried out of reach (or hung) and back.
using System.Globalization;
using System.Linq;
using Plugin.BLE.Simulation;

namespace AndroidDevice
{
    public sealed partial class Device
    {
        /// <summary>press NODE BUTTON, enocean NODE, away NODE, mute NODE, near NODE: NODE is the node's name or MAC.</summary>
        void NodeCommand(string verb, string rest)
        {
            switch (verb)
            {
                case "press":
                {
                    var (node, button) = SplitLast(rest, "press NODE BUTTON");
                    if (!int.TryParse(button, NumberStyles.None, CultureInfo.InvariantCulture, out var b) || b < 1)
                    {
                        throw new DeviceException("press NODE BUTTON: BUTTON must be a number from 1");
                    }

                    Press(node, b);
                    break;
                }

                case "enocean":
                    PressEnOcean(Required(rest, "enocean NODE"));
                    break;
                default:
                    Reach(Required(rest, verb + " NODE"), verb);
                    break;
            }
        }

        /// <summary>Presses push button Button (1, 2, ...) of the switch Node: its button input turns non-zero.</summary>
        public void Press(string node, int button)
        {
            OnMain(() =>
            {
                Node(node).PressButton(button - 1);
                Settle();
            });
        }

        /// <summary>Presses the EnOcean switch paired with the lamp Node (whose key it holds): the lamp's output turns over.</summary>
        public void PressEnOcean(string node)
        {
            OnMain(() =>
            {
                var lamp = Node(node);
                if (!lamp.EnOceanKeys.Any(k => k != null && k.Trim('0').Length > 0))
                {
                    throw new DeviceException($"no EnOcean switch is paired with '{node}'");
                }

                lamp.PressEnOceanSwitch();
                Settle();
            });
        }

        /// <summary>
        /// away: Node goes out of the phone's reach (a scan misses it, its link drops); mute: it hangs (the link
        /// stays, it answers nothing); near: it is in reach and answers again.
        /// </summary>
        public void Reach(string node, string how)
        {
            OnMain(() =>
            {
                var n = Node(node);
                n.InRange = how != "away";
                n.Mute = how == "mute";
                Settle();
            });
        }

        /// <summary>The node with that name or MAC, as the screen shows it.</summary>
        static SimulatedNode Node(string nameOrMac) =>
            SimulatedNodes.Find(nameOrMac) ?? throw new DeviceException($"no node '{nameOrMac}' (give its name or MAC)");
    }
}
