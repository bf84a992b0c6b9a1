/*
 * Base data for an entity: id, position, rotation, resource file, camp and scale, plus a Name read
 * from the dynamic attribute store. Init fills same-named public fields by reflection from any
 * content object. Update does nothing here and is left for subclasses to extend.
 */
using System;
using UnityEngine;
namespace AssemblyCSharp
{
    //实体数据表。包含描述实体的基本属性，如id,位置，朝向，场景相关的信息  
    //Entity的数据定义
    public class EntityData : LogicObj
    {
        public uint Id;
        public Vector3 Position;//实体当前的位置(位置采用实体的逻辑）
        public Vector3 Rotation;//实体在场景中的朝向（以位置方向的角度表示）
        public int InitDirection;/*1为顺时针，-1为逆时针*/
        public string ResFile;
        public CampType Camp;
        public Vector3 Scale = Vector3.one;

        public string Name
        {
            get 
            {
                DynamicAttribute nameAttr = GetAttribute("name");
                if (nameAttr != null)
				{
                    string name = nameAttr.AttributeValue.AsString();              
                    return name;
				}		
               // With no name attribute, the result is string.Empty.
               return string.Empty;
            }
        }

        /// <summary>
        /// 初始化逻辑数据
        /// </summary>
        public virtual void Init(object dtContent)
        {
            // Only the public fields of dtContent are read. A field with no public field of the
            // same name on this runtime type is skipped, so content and data types only need to
            // share names.
            System.Reflection.FieldInfo[] fis = dtContent.GetType().GetFields();
            Type typeEntityData = GetType();
            for (int i = 0; i < fis.Length; ++i)
            {
                System.Reflection.FieldInfo fi = typeEntityData.GetField(fis[i].Name);
                if (fi != null)
                {
                    // SetValue throws when the source value cannot be assigned to the target
                    // field's type.
                    fi.SetValue(this, fis[i].GetValue(dtContent));
                }
            }
        }
        public virtual void Update(float fTimeElapse)
        {
        }
    }
}
