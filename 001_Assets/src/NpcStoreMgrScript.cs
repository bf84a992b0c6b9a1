/*
 * Declares a singleton manager type that defines no members of its own.
 */
using UnityEngine;
using vallerel;
using TorteVia_Mobile_NETLIB;
using NpcInfoID = System.UInt32;

namespace AssemblyCSharp
{
	public class NPCStoreMgr : Singleton<NPCStoreMgr>
	{
	
	}
}
