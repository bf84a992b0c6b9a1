/*
 * A chapter record: its number, its display name, and a list of WorldInfo sections.
 */
using System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// 章节：章节号、名字和其中的关卡
    /// </summary>
    public class ChapterInfo
    {
        public uint Number;
        public string Name;
        public List<WorldInfo> SectionMap;
    }
}
