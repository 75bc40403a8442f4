/*
 * Three string fields; pt starts as "C2DM" and the other two start null.
 */
namespace Zenrilin.Model
{
	public class GCMRequestData
	{
		public string di;
		public string dt;
		public string pt = "C2DM";
	}
}
