/*
 * Holds the shared colors for damage-number labels in one singleton instance.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class DamageNumLabelColor : Singleton<DamageNumLabelColor>
    {
        public Color mGold = new Color(1, 1, 0);
        /// <summary>
        /// Byte channel values are divided by 255 because Color takes components from 0 to 1. For
        /// example, 243/255 is about 0.953.
        /// </summary>
        public Color mHp = new Color(((float)34) / 255, ((float)243) / 255, ((float)17) / 255);
        public Color mPlayerPuTong = new Color(((float)208) / 255, ((float)3) / 255, ((float)32) / 255);

        public Color mMonsterPuTong = new Color(1, ((float)240) / 255, ((float)43) / 255);
        public Color mMonsterBaoJi = new Color(1, ((float)140) / 255, 0);
        public Color mMonsterPoJia = new Color(((float)17) / 255, ((float)149) / 255, 1);

   }
}
