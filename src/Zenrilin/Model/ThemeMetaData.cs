/*
 * Id, name, description and an X/Y position for a theme.
 */
namespace Zenrilin.Model
{
	public class ThemeMetaData
	{
		public ThemeMetaData()
		{
		}
		public int id{get;set;}
		public string name{get;set;}
		public string description{get;set;}
		public int positionX{get;set;}
		public int positionY{get;set;}
	}
}
