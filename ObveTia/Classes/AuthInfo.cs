/*
 * Bundles the sign-in details and token for one client. Every string starts empty and ClientType
 * starts as EnumAuthClientType.ConfigUtility, so a caller using another client type must set it
 * explicitly.
 */
using System;

namespace ObveTia.Classes
{
    public class AuthInfo
    {
        public AuthInfo()
        {
            this.ClientType = EnumAuthClientType.ConfigUtility;
            this.UserName = "";
            this.Password = "";
            this.ClientID = "";
            this.ClientSecret = "";
            this.AccessToken = "";
        }

        public EnumAuthClientType ClientType { get; set; }
        public String UserName { get; set; }
        public String Password { get; set; }
        public String ClientID { get; set; }
        public String ClientSecret { get; set; }
        public String AccessToken { get; set; }
    }
}
