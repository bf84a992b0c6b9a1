/*
 * Monster object whose alpha-change completion does nothing, leaving its game object active.
 */
namespace AssemblyCSharp
{
	public class GuildMGMonsterObject : MonsterObject
	{
		public GuildMGMonsterObject()
		{
		}

		protected override void OnChangeAlphaFinished()
		{
		}
	}
}
