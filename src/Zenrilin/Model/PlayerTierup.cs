/*
 * Before and after tune and essence values shown for a tier-up, together with a castle name.
 */
namespace Zenrilin.Model{
	using Zenrilin;

	public class PlayerTierup {

		public string CastleName	{get;set;}

		public int OriginalTune		{get;set;}
		public int ModifyTune		{get;set;}

		public int OriginalEss		{get;set;}
		public int ModifyEss		{get;set;}

		public PlayerTierup()
		{
		}
	}
}
