// Stand-in for FizzySteamworks (Mirror transport over Steam networking): a plain transport; no Steam connections are made.
namespace Mirror.FizzySteam
{
    public class FizzySteamworks : Transport
    {
    }
}
