// Stand-in for Unity Ads, UnityEngine.Advertisements (Unity is not on this machine): the game only imports the
// namespace and shows no ad through it, so the stand-in holds no ad either.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
    }
}
