/*
 * Holds the start and end of a server maintenance window as long values.
 */
namespace Zenrilin.Model
{
	public class ServerMaintainStatus
	{
		public long beginDtm;
		public long endDtm;
	}
}
