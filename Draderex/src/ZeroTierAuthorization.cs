namespace Draderex
{
    /// <summary>
    /// Body of the ZeroTier member request: a fresh instance authorizes the member.
    /// </summary>
    public class ZeroTierAuthorization
    {
        public MemberConfig config { get; set; } = new MemberConfig();

        public class MemberConfig
        {
            public bool authorized { get; set; } = true;
        }
    }
}
