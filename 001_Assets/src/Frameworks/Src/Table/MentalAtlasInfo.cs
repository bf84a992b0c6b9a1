/*
 * Plain data holder for one atlas entry. Its constructor and those of the nested classes create
 * practiceInfo, refinementInfo and every collection inside them up front, so callers can fill
 * these without null checks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    //心法图对应的信息。
    public sealed class MentalAtlasInfo
    {
        public sealed class PracticeInfo
        {
            public MentalAttributeInfo Award;
            /// <summary>
            /// PracticeInfo keeps its added attributes in a dictionary keyed by int, while
            /// RefinementInfo keeps its attributes in lists.
            /// </summary>
            public Dictionary<int, MentalAttributeInfo> AddAttribute;
            /// <summary>
            /// Success rates are held as strings, not as parsed numbers.
            /// </summary>
            public Dictionary<int, string> SuccessRate;

            public PracticeInfo()
	        {
                Award = new MentalAttributeInfo();
                AddAttribute = new Dictionary<int, MentalAttributeInfo>();
                SuccessRate = new Dictionary<int, string>();
	        }
        }

        public sealed class RefinementInfo
        {
            public List<MentalAttributeInfo> Award;
            public List<MentalAttributeInfo> AddAttribute;
            public Dictionary<int, string> SuccessRate;

            public RefinementInfo()
	        {
                Award = new List<MentalAttributeInfo>();
                AddAttribute = new List<MentalAttributeInfo>();
                SuccessRate = new Dictionary<int, string>();
	        }
        }

        public int AtlasNum;
        public int OpenLevel;
        public string AtlasName;
        public int AcupointCount;

        public PracticeInfo practiceInfo;
        public RefinementInfo refinementInfo;

        public MentalAtlasInfo()
        {
            practiceInfo = new PracticeInfo();
            refinementInfo = new RefinementInfo();
        }
    }
}
