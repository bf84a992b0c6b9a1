/*
 * Base for the auto-fight states: empty virtual hooks for commands, pause and resume, plus
 * Auto_PROXY, which keeps the AutoController in the state's USER_DATA and casts it back.
 */
namespace AssemblyCSharp
{
    public class AutoStateBase : SimpleFSMStateBase
    {
        public AutoStateBase()
        {
        }

        //处理AutoAI指令
        public virtual void HandleAutoCommand(AutoCommand kAutoCommand)
        {
        }

        //暂停自动战斗
        public virtual void Pause()
        {
        }

        //恢复自动战斗
        public virtual void Resume()
        {
        }

        public AutoController Auto_PROXY
        {
            get
            {
                return (AutoController)USER_DATA;
            }
            set
            {
                USER_DATA = value;
            }
        }
    }
}
