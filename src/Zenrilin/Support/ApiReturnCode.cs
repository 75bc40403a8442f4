namespace Zenrilin.Support
{
    /// <summary>
    /// Login error codes that the login flow reacts to. They are constants because they are used
    /// as case labels; all lie in the ranges LoginManager passes on to its callers.
    /// </summary>
    public static class ApiReturnCode
    {
        public const int INVALID_LOGIN_CHECK_SUM = 2001;
        public const int NAVER_ID_NONE = 2006;
        public const int ID_NOT_MATCH_REAL_NAME = 2008;
        public const int CANNOT_SWITCH_NAVER_USER = 2009;
        public const int ALREADY_CREATE_NAVER_USER = 2010;
    }
}
