/*
 * Vibrates the device only while the game's vibrate setting is on.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class VibrateManager {
		
		public VibrateManager () {
		}	
		
		public static void Vibrate()
		{
			if(Singleton<GameSetting>.Instance.Vibrate)
			{
				iPhoneUtils.Vibrate();
			}
		}
	}
}
