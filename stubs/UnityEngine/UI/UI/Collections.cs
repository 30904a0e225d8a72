// Stand-in for the namespace UnityEngine.UI.Collections (Unity UI), which game files import; none of its members are used.
namespace UnityEngine.UI.Collections
{
    public static class CollectionsNamespace
    {
    }
}
