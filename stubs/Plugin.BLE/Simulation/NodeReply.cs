// Stand-in for the BLL node's answers over Plugin.BLE's notify characteristic: one notified text (or the link dropping).
namespace Plugin.BLE.Simulation
{
    /// <summary>What a node sends back for a command: a text, or the end of the link.</summary>
    internal sealed class NodeReply
    {
        public NodeReply(string text, bool fromMesh)
        {
            Text = text;
            FromMesh = fromMesh;
        }

        /// <summary>The notified text, null for a drop.</summary>
        public string Text { get; private set; }

        /// <summary>Relayed from another node of the mesh (comes later than the linked node's own).</summary>
        public bool FromMesh { get; private set; }

        /// <summary>The node drops the link here (after a reset).</summary>
        public bool DropsLink { get; private set; }

        public static NodeReply Local(string text)
        {
            return new NodeReply(text, false);
        }

        public static NodeReply Drop()
        {
            return new NodeReply(null, false) { DropsLink = true };
        }
    }
}
