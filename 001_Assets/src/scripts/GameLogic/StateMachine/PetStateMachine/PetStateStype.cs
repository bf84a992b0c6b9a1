namespace AssemblyCSharp
{
    /// <summary>
    /// 宠物状态机的状态
    /// </summary>
    public enum PetStateStype
    {
        PET_STATE_IDLE = 0,
    }
}
