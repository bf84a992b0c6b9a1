/*
 * Declares the head board styles, a parameterless callback type, and the interface through which
 * callers drive a head board.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	// 头顶板样式: 值的名字即头顶板预设下对应面板的节点名
	public enum HeadBoardStyle
	{
		Player,
		Monster,
		MGMonster,
		/// <summary>
		/// COUNT is 3, the number of members above it.
		/// </summary>
		COUNT,
	}

	// 头顶板回调
	public delegate void HeadBoardCallBack();

	/// <summary>
	/// 实体头顶板(名字、称号、头顶菜单、范围效果图标)
	/// </summary>
	public interface IHeadBoard
	{
		void Show(bool bShow);
		void SetName(string strName, bool bIsSelfPlayer);
		void ShowName(bool bShow);
		void SetTitle(uint uPlayerTitleLevel, bool bIsSelfPlayer);
		void ShowTitle(bool bTitle);
		void SetTopMenu(uint[] value, bool[] bIsOneNum);
		void ShowTopMenu(bool bTopMenu);
		void SetTopMenuLocalPos(bool bIsSet);
		void ShowRangeEffectIcon(uint kBuffID);
		void HideRangeEffectIcon();
		void SetPosition(Vector3 pos, Camera useCamera);
	}
}
