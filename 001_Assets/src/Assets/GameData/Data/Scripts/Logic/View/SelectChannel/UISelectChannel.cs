/*
 * Empty UI logic class with only a default constructor.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    class UISelectChannel : UILogicBase
    {
        public UISelectChannel()
        {
        }  
    }
}
