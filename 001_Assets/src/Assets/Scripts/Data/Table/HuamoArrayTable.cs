/*
 * Holds an ID, an opening level and a uint list, mMonsterArray, which the constructor creates
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AssemblyCSharp
{
    public class HuamoArray
    {
        public uint mID = 0;

        public int mOpenLevel = 0;
        public List<uint> mMonsterArray;

        public HuamoArray()
        {
            mMonsterArray = new List<uint>();

        }

    }
}
