/*
 * Id, name, description and an X/Y position for a stage.
 */
namespace Zenrilin.Model
{
	public class StageMetaData
	{
		public StageMetaData()
		{
		}
		public int id{get;set;}
		public string name{get;set;}
		public string description{get;set;}
		public int positionX{get;set;}
		public int positionY{get;set;}
	}
}
