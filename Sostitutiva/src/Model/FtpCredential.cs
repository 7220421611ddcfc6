/*
 * Holds the FTP address, user, password and Secure flag kept in SostitutivaDataAndConfiguration,
 * where ClearInfo resets the whole credential to null.
 */
using System;

namespace Sostitutiva.Model
{
    public class FtpCredential
    {
        public string URL
        {
            get;
            set;
        }

        public String User
        {
            get;
            set;
        }

        public String Password
        {
            get;
            set;
        }

        public Boolean Secure
        {
            get;
            set;
        }
    }
}
