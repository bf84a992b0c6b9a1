namespace AssemblyCSharp
{
    //任务奖励
    public abstract class TaskAward
    {
        protected uint m_awardType;

        /// <summary>
        /// Leaves the award type at 0.
        /// </summary>
        protected TaskAward()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="awardType">任务奖励类型</param>
        public TaskAward(uint awardType)
        {
            m_awardType = awardType;
        }

		/**     
		* @功能： 根据属性名设置任务奖励属性
		* @参数： attributeName 属性名，attributeValue 属性值
		* @返回值： 无
		* 
		*/
		public abstract void SetAttribute(string attributeName, string attributeValue);
        
		/**     
		* @功能： 创建任务奖励一个新的实例（任务奖励本身、各个属性）
		* @参数： 无
		* @返回值： 任务奖励
		* @备注：用工厂方法替代原型模式
		*/
		public abstract TaskAward CreateObject();

        public uint AwardType
        {
            get { return m_awardType; }
        }
    }
}
