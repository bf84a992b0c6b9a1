/*
 * Declares small data holders for the MG feature. They cover an integer property array indexed by
 * MGSkillProperty, effect and item configs, numeric defaults and a formation entry. Only
 * MGSkillData has behaviour: a bounds check around its array.
 */
using UnityEngine;

namespace AssemblyCSharp
{  
   
    public class MGSkillData
    {
        public string                                   Name;

        /// <summary>
        /// Sixteen slots, all starting at zero; the enum value cast to int is the slot index.
        /// </summary>
        private int[] PropertyData;

        public MGSkillData()
        {
            PropertyData = new int[16];
            for (int i = 0; i < PropertyData.Length; i++ )
            {
                PropertyData[i] = 0;
            }
        }
        public int GetProperty(MGSkillProperty idx)
        {
            // An index at or past the array length is logged through DebugConsole and reads as 0.
            // SetProperty logs in the same way and drops the write.
            if (PropertyData.Length > (int)idx)
            {
                return PropertyData[(int)idx];
            }
            else
            {
                DebugConsole.LogError("Error: MGSkillData.GetProperty idx >= PropertyData.Length! idx:" 
                    + idx + "PropertyData.Length:" + PropertyData.Length);
                return 0;
            }
        }
        public void SetProperty(MGSkillProperty idx, int pvalue)
        {
            if (PropertyData.Length > (int)idx)
            {
                PropertyData[(int)idx] = pvalue;          
            }
            else
            {
                DebugConsole.LogError("Error: MGSkillData.SetProperty idx >= PropertyData.Length! idx:"
                    + idx + "PropertyData.Length:" + PropertyData.Length);
            }
        }
    }

	public class MGEffectConfig
	{
		public string		EffectName;
		public Color 		EffectColor_1;	//线的颜色
		public Color 		EffectColor_2;	//中间的颜色
		public float		RimColorPower;	//边颜色强度
		public float		InnerColorPower;	//内部颜色强度
		public float		AlphaPower;			//Alpha强度
		public Color 		SceneColor;		//场景的颜色
	}
	
	public class MGItemConfig
	{
		public uint 				MGID;
		public MGEffectConfig		EffectConfig;
	}

    /// <summary>
    /// Values come only from the field initializers shown; no parser here fills them.
    /// </summary>
    internal class MGConfigsData
    {
        public int removeMGCount = 2;
        public int remove1Cost = 10;
        public int remove2Cost = 50;
        public int figthTime = 180;
        public int resurgenceCount = 3;
        public int resurgenceCost = 10;
        public int getMGCount = 5;
        public int getGhostCost = 5;
        public int finishedWaitTime = 1800;
    }

    internal class MGFormation
    {
        public string MonsterHag;
        public int Count;
    }
	
}
