namespace AssemblyCSharp
{
    //完成任务条件
    public abstract class CompleteTaskCondition
    {
        /// <summary>
        /// This type is both the factory key and the value Task.DeSerialize matches stream entries
        /// against.
        /// </summary>
        protected uint m_taskCompleteConditionType;

        protected string m_strTaskCompleteConditionBrief;  //任务完成条件简介

        /// <summary>
        /// Leaves the condition type at 0.
        /// </summary>
        public CompleteTaskCondition()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="taskCompleteConditionType">完成条件类型</param>
        protected CompleteTaskCondition(uint taskCompleteConditionType)
        {
            m_taskCompleteConditionType = taskCompleteConditionType;
        }

		/**     
		* @功能： 根据属性名设置任务完成属性
		* @参数： attributeName 属性名，attributeValue 属性值
		* @返回值： 无
		* 
		*/
		public virtual void SetAttribute( string attributeName, string attributeValue)
        {
			// Only "brief" is handled here; any other name is ignored.
			if( "brief" == attributeName){
				CompleteConditionBrief = attributeValue;
			}
        }

		/**     
		* @功能： 判断当前条件是否完成
		* @参数： errCode 错误码
		* @返回值： true 己完成 false 未完成
		* 
		*/
        public abstract bool IsConditionComplete(ref int errorCode);

		/**     
		* @功能： 反序列化
		* @参数： memoryArchive 内存文件
		* @返回值： 无
		* 
		*/
		public abstract void DeSerialize(MemoryArchive memoryArchive);

		/**     
		* @功能： 创建一个新的任务完成条件对象（任务完成条件、各个属性）
		* @参数： 无
		* @返回值： 完成条件
        * @备注：用工厂方法替代原型模式
		*/
        public abstract CompleteTaskCondition CreateObject();

		/**     
		* @功能： 克隆本身，包括父类
		* @参数： 无
		* @返回值： 完成条件
		* 
		*/
        public abstract CompleteTaskCondition Clone();

		/**     
		* @功能： 获取完成条件类型
		* @参数： 无
		* @返回值： 完成条件类型
		* 
		*/
        public uint TaskCompleteConditionType
        {
            get { return m_taskCompleteConditionType; }
        }

        public string CompleteConditionBrief
        {
            get { return m_strTaskCompleteConditionBrief; }
            set { m_strTaskCompleteConditionBrief = value; }
        }

        /// <summary>
        /// Unless overridden, events are not consumed and current and target values read as 0.
        /// </summary>
        public virtual bool OnLogicEvent(LogicEvent logicEvent )
        {
            return false;
        }

        public virtual uint GetCompleteConditionCurrentValue()
        {
            return 0;
        }

        public virtual uint GetCompleteConditionTargetValue()
        {
            return 0;
        }
    }
}
