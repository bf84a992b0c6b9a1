/*
 * Callback contract for objects that receive LogicEvent notifications.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 逻辑事件监听者
    /// </summary>
    public interface ILogicEventListener
    {
        void OnLogicEvent(LogicEvent logicEvent);
    }
}
