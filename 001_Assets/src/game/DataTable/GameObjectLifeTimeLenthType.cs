/*
 * BY_TIME aliases LESS_THEN_SEQUENCE, so both names hold value 1.
 */
namespace AssemblyCSharp
{
    /// <summary>
    /// 特效的生存时间方式
    /// </summary>
    public enum GameObjectLifeTimeLenthType
    {
        LIFE_TIME_LENGTH = 0,
        LESS_THEN_SEQUENCE,
        BY_TIME = LESS_THEN_SEQUENCE,
    }
}
