/*
 * Declares an internal class SceneLoadingState with no members.
 */
namespace Assets.TorteVia.ZW.GameLogic.State.ZWClientState
{
    class SceneLoadingState
    {
    }
}
