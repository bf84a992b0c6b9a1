/*
 * Defines string key constants naming the account name, password, last server, last group and
 * quick-login id values.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public sealed class UserAccountDefine
    {
        public const string ACCOUNTNAME = "accountname";
        public const string PASSWORD = "pwd";
        public const string LASTSERVER = "lastserver";
        public const string LASTGROUP = "lastgroup";
        public const string QUICKLOGINGUID = "quickloginguid";
    }
}
