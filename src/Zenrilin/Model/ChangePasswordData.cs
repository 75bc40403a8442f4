/*
 * Request carrying the current password and its replacement for a password change.
 */
namespace Zenrilin.Model {
	public class ChangePasswordData {
		public string passwd;
		public string newPasswd;

		public ChangePasswordData()
		{
		}

	}
	
}
