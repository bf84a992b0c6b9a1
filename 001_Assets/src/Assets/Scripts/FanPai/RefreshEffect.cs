/*
 * Groups lists of FanPaiEffect under float keys in a dictionary that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	public class RefreshEffect
	{
		/// <summary>
		/// Keys match only on exact float equality.
		/// </summary>
		public Dictionary<float, List<FanPaiEffect>> m_mapEffect;
		public RefreshEffect ()
		{
			m_mapEffect = new Dictionary<float, List<FanPaiEffect>> ();
		}
	}
}
