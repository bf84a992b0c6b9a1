/*
 * Wraps one GropuMember record as a guild member, copying its fields once in the constructor. Only
 * Post and TotalContribute can change afterwards; Guild edits Post and sorts its member list by
 * it.
 */
using System;
using vallerel;

namespace AssemblyCSharp
{
    public class GuildMember
    {
        private UInt64 _Guid;
        private string _Name;
        private int _TotalContribute;
        private Int32 _Level;
        private GuildPost _Post;
        private Int32 _Occupation;
        private UInt64 _State;
        private UInt64 _Time;

        public GuildMember(GropuMember data)
        {
            _Name = data.sName;
            _Guid = data.uGuid;
            _Time = data.uTime;
            _State = data.uState;
            _Level = (int)data.uLevel;
            // The position number is cast through int straight to GuildPost, with no check that it
            // is a defined value.
            _Post = (GuildPost)(int)data.uPosition;
            _Occupation = (int)data.uOccupation;
            // TotalContribute is taken from the record's uAllHonor.
            _TotalContribute = (int)data.uAllHonor;
        }

        public string Name
        {
            get { return _Name; }
        }

        public int TotalContribute
        {
            get { return this._TotalContribute; }
            set { this._TotalContribute = value; }
        }

        /// <summary>
        /// 等级
        /// </summary>
        public Int32 Level
        {
            get { return this._Level; }
        }

        public GuildPost Post
        {
            get { return this._Post; }
            set { this._Post = value; }
        }

        public UInt64 MemGuid
        {
            get { return this._Guid; }
        }

        public Int32 Occupation
        {
            get { return this._Occupation; }
        }

        public UInt64 OutlineTime
        {
            // OutlineTime returns the record's uState, and JionTime below returns its uTime, both
            // unchanged.
            get { return this._State; }
        }

        public UInt64 JionTime
        {
            get { return this._Time; }
        }
    }

}
