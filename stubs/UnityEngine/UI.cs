// Stand-in for the Unity engine's UI namespace (UnityEngine.UI): the game's files import it and use none of it, so it holds nothing public.
namespace UnityEngine.UI
{
	internal static class Namespace
	{
	}
}
