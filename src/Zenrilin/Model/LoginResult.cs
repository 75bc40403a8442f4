/*
 * Plain data types for sign-up, login and account switching: a login result with session id,
 * status and user type, and forms that carry ids, passwords, device ids, a checksum and an OTP.
 * None of them has behaviour.
 */
using Zenrilin.Model;

namespace Zenrilin.Model {
    public class NaverPlayer {
        public string memberNo;
    }

    public class LoginResult {
        public string memberNum;
        public string sid;
        public UserStatus status;
        public UserType userType;
        public string guestId;
    }

    public class JoinForm {
        public string id;
        public string password;
        public string deviceId;
    }

    public class LoginForm {
        public string memberNum;
        public string loginType;
        public string checkSum;
        public string deviceId;

        public string otp;

        public string id;
        public string password;
    }

    public class SwitchForm {
        public string naverMemberNum;
        public string deviceId;
    }
}
