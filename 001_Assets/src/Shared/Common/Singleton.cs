/*
 * Lazily creates one T on the first read of Instance and returns that object afterwards; the
 * lowercase instance property and the Module.Singleton subclass read the same static field, so
 * each T has a single shared object.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 单件基类：第一次访问时创建唯一实例
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new T();
                }
                return s_instance;
            }
        }

        public static T instance
        {
            get
            {
                return Instance;
            }
        }
    }
}

namespace Module
{
    /// <summary>
    /// 模块里的单件名：与 AssemblyCSharp.Singleton 共用同一个实例
    /// </summary>
    public class Singleton<T> : AssemblyCSharp.Singleton<T> where T : class, new()
    {
    }
}
