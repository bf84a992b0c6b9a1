namespace AssemblyCSharp
{
    /// <summary>
    /// 任务接条件
    /// </summary>
    public abstract class TakeTaskCondition
    {
        protected uint m_takeTaskType;

        /// <summary>
        /// 任务接条件构造函数
        /// </summary>
        protected TakeTaskCondition()
        {
        }

        /// <summary>
        /// 任务接条件构造函数
        /// </summary>
        /// <param name="takeTaskType">接任务条件类型</param>
        protected TakeTaskCondition(uint takeTaskType)
        {
            m_takeTaskType = takeTaskType;
        }

		/**     
		* @功能： 根据属性名设置任务接条件属性
		* @参数： attributeName 属性名，attributeValue 属性值
		* @返回值： 无
		* 
		*/
		public abstract void SetAttribute( string attributeName, string attributeValue);

		/**     
		* @功能： 判断当前任务是否可接
		* @参数： playerData 玩家
		* @返回值： true 可接 false 不可接
		* 
		*/
		public abstract bool IsCanTake(PlayerData playerData, ref int errorCode);
       
		/**     
		* @功能： 创建一个任务接条件对象（任务接条件、各个属性）
		* @参数： 无
		* @返回值： 任务接条件
		* @备注：用工厂方法替代原型模式
		*/
		public abstract TakeTaskCondition CreateObject();

        /// <summary>
        /// 获得任务接条件类型
        /// </summary>
        public uint TakeTaskType
        {
            get { return m_takeTaskType; }
        }
    }
}
