using System;
using System.Net;

namespace VideoGrabber
{
    /// <summary>
    /// The account behind Program.oYoutube: the user name and password given in the credentials
    /// form, whether the helper program's login with them succeeded, and the cookie jar that the
    /// site-login requests send.
    /// </summary>
    public class cYoutube
    {
        private string m_Username = string.Empty;
        private string m_Password = string.Empty;
        private bool m_HelperAuthenticated = false;
        private CookieContainer m_Cookies = new CookieContainer();

        public string Username
        {
            get { return m_Username; }
            set { m_Username = value; }
        }

        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        public bool HelperAuthenticated
        {
            get { return m_HelperAuthenticated; }
            set { m_HelperAuthenticated = value; }
        }

        public CookieContainer Cookies
        {
            get { return m_Cookies; }
            set { m_Cookies = value; }
        }
    }
}
