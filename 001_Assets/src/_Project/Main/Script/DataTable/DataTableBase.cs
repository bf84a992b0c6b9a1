/*
 * Base for data tables; Init does nothing and CheckError always returns true.
 */
namespace AssemblyCSharp
{	
	public class DataTableBase
	{	
		public DataTableBase(){

		}

		public virtual void Init(string content){
			
		}

		public virtual bool CheckError(){
			return true;
		}
	}
}
