/*
 * Defines the JSON response shapes that Json.NET fills in MainWindow. TrigServers comes from the
 * server check, and TrigLauncher from both login and registration.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Triggerun {
    public class TrigServers
    {
        /// <summary>
        /// When false, Error holds the message to show, and MainWindow reads none of the other
        /// fields.
        /// </summary>
        public bool Result { get; set; }
        public IList<string> Servers { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Each URI is the banner image source; the matching URL is the click target, opened only
        /// if it is an http or https link.
        /// </summary>
        public string Banner1URI { get; set; }
        public string Banner1URL { get; set; }
        public string Banner2URI { get; set; }
        public string Banner2URL { get; set; }
        public string Status { get; set; }
        public string Build { get; set; }
        /// <summary>
        /// Download locations compared against stored settings or the running version to choose an
        /// update.
        /// </summary>
        public string Last_Updater { get; set; }
        public string Last_Patcher { get; set; }
        public string Last_Launcher { get; set; }
    }

    public class TrigLauncher
    {
        public Uri LauncherRegisterURL = new Uri("http://launcher.gameportal.example/tr-register/");
        public Uri LauncherLoginURL = new Uri("http://launcher.gameportal.example/tr-login/");
        public Uri LauncherRegisterCompletedURL = new Uri("http://launcher.gameportal.example/tr-register-completed/");
        /// <summary>
        /// Detail carries the error text, Parameter the Patcher.exe arguments on a successful
        /// login, and Field the registration input that failed.
        /// </summary>
        public string Detail { get; set; }
        public string Parameter { get; set; }
        public string Field { get; set; }
    }
}
