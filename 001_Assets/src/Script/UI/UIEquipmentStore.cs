/*
 * Holds only the resource path for the equipment store UI.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	internal class UIEquipmentStore : UILogicBase
	{
		 public static string assetUrl = @"UI/UIEquipmentStore.zwres";
	}
}
