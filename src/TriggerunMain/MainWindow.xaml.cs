/*
 * Drives the launcher window through startup, updates, login and registration. On load,
 * TrigServerCheck posts the typed credentials, stores the reply in the shared servers field, sets
 * at most one update flag, fills the build label, server list and banners, then calls MakeUpdates.
 * After that succeeds, a one-second timer enables or disables the login form depending on whether
 * the game processes are running. Login posts credentials plus machine identifiers and starts
 * Patcher.exe with the parameter the server returns. Registration uses a PUT and shows errors per
 * field. Settings are saved only when the window closes.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using System.Net.Http;
using System.Diagnostics;
using Triggerun;
using TriggerRun;
using System.Net;
using System.Windows.Threading;
using System.Reflection;
using System.Security.Principal;

namespace Triggerun
{
    /// <summary>
    /// Interação lógica para MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Filled by TrigServerCheck and then read by MakeUpdates, EnableLoginForm and the banner
        /// handlers.
        /// </summary>
        private TrigServers servers;
        private WebClient webClient;
        /// <summary>
        /// Set by TrigServerCheck. EnableLoginForm also reads HasClientUpdate, so it keeps showing
        /// the update message when MakeUpdates could not act.
        /// </summary>
        private bool HasClientUpdate = false;
        private bool HasPatcherUpdate = false;
        private bool HasUpdaterUpdate = false;

        /// <summary>
        /// The form starts disabled with a loading message and stays that way until the timer
        /// enables it. The server list stays hidden unless the reply has more than one server.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            DisableLoginForm("Carregando...");
            serverList.Visibility = Visibility.Hidden;

            if (TriggerRun.Properties.Settings.Default.remember)
            {
                remember.IsChecked = true;
                username.Text = TriggerRun.Properties.Settings.Default.username;
            }
        }

        /// <summary>
        /// Any exception from the server check shows the full and short messages, blocks login and
        /// returns before the timer starts, so the form remains disabled for the session. A
        /// rejection with Result false returns normally and still starts the timer.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await TrigServerCheck();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK);
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK);
                output.Content = "Connection Error: Restart Launcher";
                login.IsEnabled = false;
                return;
            }

            if (username.Text != "")
            {
                password.Focus();
            }
            else
            {
                username.Focus();
            }

            // Polls every second, and it is the only path that re-enables the login form.
            var timer = new System.Windows.Threading.DispatcherTimer();
            timer.Tick += new EventHandler(DisplayTimeEvent);
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Start();
        }

        private async void Login_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await TrigLauncher();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK);
            }
        }

        private async Task<bool> TrigServerCheck()
        {
            // At load time the username is the remembered one or empty, and the password box is
            // empty, so the hash of an empty string is sent.
            var Content = JsonConvert.SerializeObject(new
            {
                username = username.Text,
                password = Utils.CreateMD5(password.Password)
            });

            var ServerQuery = new HttpClient(new HttpClientHandler());
            HttpResponseMessage response = await ServerQuery.PostAsync(
                "http://launcher.gameportal.example/tr/", new StringContent(Content, Encoding.UTF8, "application/json")
            );

            var json = await response.Content.ReadAsStringAsync();
            servers = JsonConvert.DeserializeObject<TrigServers>(json);

            // On rejection the server's Error text is shown, and no flags, lists, banners or
            // updates are set.
            if (!servers.Result)
            {
                output.Content = servers.Error;
                return false;
            }

            var CurrentLauncherAssembly = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", "");
            var LauncherVersion = string.Format("http://images.gameportal.example/trigger-run/TriggerRun{0}.exe", CurrentLauncherAssembly);

            var UpdaterVersion = servers.Last_Updater;
            var LauncherAssembly = servers.Last_Launcher;
            var PatcherVersion = servers.Last_Patcher;

            // The else-if chain sets at most one flag, in priority order: updater, then launcher,
            // then patcher.
            if (TriggerRun.Properties.Settings.Default.lastUpdater != UpdaterVersion)
            {
                HasUpdaterUpdate = true;
            }
            else if (LauncherVersion != LauncherAssembly)
            {
                HasClientUpdate = true;
            }
            else if (TriggerRun.Properties.Settings.Default.lastPatcher != PatcherVersion)
            {
                HasPatcherUpdate = true;
            }

            Build.Content = servers.Build;
            server.ItemsSource = servers.Servers;
            server.SelectedIndex = 0;

            if (servers.Servers.Count > 1)
            {
                serverList.Visibility = Visibility.Visible;
            }

            // An empty URI skips the banner; a null one would throw on Length.
            if (servers.Banner1URI.Length > 0)
            {
                Banner1.Source = new BitmapImage(new Uri(servers.Banner1URI));
            }

            if (servers.Banner2URI.Length > 0)
            {
                Banner2.Source = new BitmapImage(new Uri(servers.Banner2URI));
            }

            // Runs after the UI has been filled, so the update step can rely on servers and the
            // flags.
            await MakeUpdates();

            return true;
        }

        public async Task MakeUpdates()
        {
            var UpdaterVersion = servers.Last_Updater;
            var LauncherAssembly = servers.Last_Launcher;
            var PatcherVersion = servers.Last_Patcher;

            var defaultPath = System.Environment.CurrentDirectory;
            var userPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

            // A substring test on the working directory; for example, C:\Users\a\Games\TR contains
            // C:\Users\a.
            var permission = defaultPath.Contains(userPath);

            bool principal;
            using (var identity = WindowsIdentity.GetCurrent())
                principal = new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);

            // Without either condition no update runs, and a pending HasClientUpdate makes
            // EnableLoginForm ask the user to run as administrator.
            if ((permission == true) || (principal))
            {
                if (HasUpdaterUpdate)
                {
                    // Writes Updater.exe into the current directory. lastUpdater is recorded only
                    // if the download succeeds, and it reaches disk only through Save in
                    // Window_Closing. On failure the setting is unchanged, so the next launch
                    // tries again.
                    using (webClient = new WebClient())
                    {
                        var LocalFile = "Updater.exe";
                        var RemoteFile = new Uri(UpdaterVersion);

                        try
                        {
                            await webClient.DownloadFileTaskAsync(RemoteFile, LocalFile);
                            TriggerRun.Properties.Settings.Default.lastUpdater = UpdaterVersion;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
                else if (HasClientUpdate)
                {
                    // Asks the application to shut down, then starts Updater.exe with the remote
                    // launcher location and the target file name as its two arguments.
                    App.Current.Shutdown();
                    var processInfoLauncher = new Process { StartInfo = { FileName = "Updater.exe", Arguments = LauncherAssembly + " " + "TriggerRun.exe" } };
                    processInfoLauncher.Start();
                    TriggerRun.Properties.Settings.Default.lastLauncher = LauncherAssembly;

                }
                else if (HasPatcherUpdate)
                {
                    App.Current.Shutdown();
                    // Same hand-off for the patcher, passing PatcherVersion and Patcher.exe as
                    // arguments.
                    var processInfoPatcher = new Process { StartInfo = { FileName = "Updater.exe", Arguments = PatcherVersion + " " + "Patcher.exe" } };
                    processInfoPatcher.Start();
                    TriggerRun.Properties.Settings.Default.lastPatcher = PatcherVersion;
                }
            }
        }

        private async Task<bool> TrigLauncher()
        {
            var macAddress = Utils.GetMacAddress();
            var macId = Utils.GetMacID();

            // hwid is always sent as false, and mac and deviceid come from Utils.
            var Content = JsonConvert.SerializeObject(new
            {
                username = username.Text,
                password = Utils.CreateMD5(password.Password),
                hwid = false,
                mac = macAddress,
                deviceid = macId
            });

            var AuthHwid = new HttpClient(new HttpClientHandler());
            var response = await AuthHwid.PostAsync(
                "https://account.gameportal.example/api/game/auth/16/", new StringContent(Content, Encoding.UTF8, "application/json")
            );

            var json = await response.Content.ReadAsStringAsync();
            // The body is parsed before the status check so that Detail is available on error
            // responses.
            var resultAuth = JsonConvert.DeserializeObject<TrigLauncher>(json);

            if (!response.IsSuccessStatusCode)
            {
                loginErrorReturn.Content = resultAuth.Detail;
                password.Clear();
                return false;
            }
            else
            {
                // The server-supplied Parameter becomes the Patcher.exe command line, resolved
                // relative to the working directory.
                var processInfo = new ProcessStartInfo { FileName = "Patcher.exe", Arguments = resultAuth.Parameter };

                try
                {
                    Process.Start(processInfo);
                    loginErrorReturn.Content = "";
                    password.Clear();
                    // The form stays disabled, and the timer keeps it so while Patcher or TRIG is
                    // running.
                    DisableLoginForm("");
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message + ".\rSe o problema persistir, reinstale o jogo.", "Error", MessageBoxButton.OK);
                }
            }

            return true;
        }

        /// <summary>
        /// Process names are matched without ".exe". When neither process is running, each tick
        /// re-enables the form and overwrites the status text.
        /// </summary>
        private void DisplayTimeEvent(object sender, EventArgs e)
        {
            if (Process.GetProcessesByName("Patcher").Length != 0)
            {
                DisableLoginForm("");
            }
            else if (Process.GetProcessesByName("TRIG").Length != 0)
            {
                DisableLoginForm("");
            }
            else
            {
                EnableLoginForm();
            }
        }

        /// <summary>
        /// An empty message shows the default running text. The labels are disabled along with the
        /// inputs.
        /// </summary>
        private void DisableLoginForm(string message = "")
        {
            if (message == "")
            {
                output.Content = "Trigger Run em execução";
            }
            else
            {
                output.Content = message;
            }

            login.IsEnabled = false;
            username.IsEnabled = false;
            password.IsEnabled = false;
            userLabel.IsEnabled = false;
            passwordLabel.IsEnabled = false;
        }

        /// <summary>
        /// Needs servers to be non-null; this holds because the timer starts only after
        /// TrigServerCheck returns without throwing.
        /// </summary>
        private void EnableLoginForm()
        {
            if (HasClientUpdate)
            {
                output.Content = "Há uma atualização disponível. Execute o launcher como Administrador";
            }
            else
            {
                output.Content = servers.Status;
            }
            login.IsEnabled = true;
            username.IsEnabled = true;
            password.IsEnabled = true;
            userLabel.IsEnabled = true;
            passwordLabel.IsEnabled = true;
        }

        private void Close_Window(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown();
        }

        private void MinimizeWindowClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// DragMove applies only to the left button, and any exception it raises is written to the
        /// console.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                    this.DragMove();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void Banner1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The ?. operator makes the test false when servers is null before load finishes.
            // IsWebLink then limits what Process.Start may open.
            if (servers?.Banner1URL.Length > 0 && IsWebLink(servers.Banner1URL))
            {
                System.Diagnostics.Process.Start(servers.Banner1URL);
            }
        }

        private void Banner2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (servers?.Banner2URL.Length > 0 && IsWebLink(servers.Banner2URL))
            {
                System.Diagnostics.Process.Start(servers.Banner2URL);
            }
        }

        /// <summary>
        /// True only for an absolute URI with an http or https scheme; relative paths and file
        /// links return false.
        /// </summary>
        private static bool IsWebLink(string link)
        {
            return Uri.TryCreate(link, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private void ForgotPass_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var psi = new ProcessStartInfo("https://account.gameportal.example/esqueci-minha-senha/?site=trigger-run&ref=launcher");
            psi.UseShellExecute = true;
            psi.Verb = "open";
            Process.Start(psi);
        }

        private void Register_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("https://account.gameportal.example/cadastro/?site=triggerun");
        }

        /// <summary>
        /// Does the same as Remember_Checked.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            TriggerRun.Properties.Settings.Default.remember = true;
        }

        /// <summary>
        /// Enter raises the login button's Click event, so it reaches the same handler as a mouse
        /// click.
        /// </summary>
        private void AuthForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                login.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        private void RegisterForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                registerSubmit.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        private void Remember_Checked(object sender, RoutedEventArgs e)
        {
            TriggerRun.Properties.Settings.Default.remember = true;
        }

        private void Remember_Unchecked(object sender, RoutedEventArgs e)
        {
            TriggerRun.Properties.Settings.Default.remember = false;
        }

        /// <summary>
        /// The only Save call in this class, so the remember flag, username and last* update
        /// settings persist only through this path.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (TriggerRun.Properties.Settings.Default.remember)
            {
                TriggerRun.Properties.Settings.Default.username = username.Text;
            }
            else
            {
                TriggerRun.Properties.Settings.Default.username = "";
            }

            TriggerRun.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Swaps the login panel for the registration panel and points the embedded browser at the
        /// registration page.
        /// </summary>
        private void Register_Show(object sender, MouseButtonEventArgs e)
        {
            authBox.Visibility = Visibility.Hidden;
            registerBox.Visibility = Visibility.Visible;
            Browser.Source = new Uri("http://launcher.gameportal.example/tr-register/");
        }

        private void Auth_Show(object sender, MouseButtonEventArgs e)
        {
            authBox.Visibility = Visibility.Visible;
            registerBox.Visibility = Visibility.Hidden;
            confirmationBox.Visibility = Visibility.Hidden;
            Browser.Source = new Uri("http://launcher.gameportal.example/tr-login/");
        }

        private async void Register_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await TrigRegister();
            }
            catch(Exception ex)
            {
                output.Content = ex.Message;
            }
        }

        private async Task<bool> TrigRegister()
        {
            // Unlike login and the server check, the password is sent as entered, without
            // CreateMD5.
            var Content = JsonConvert.SerializeObject(new
            {
                username = userRegister.Text,
                password = passwordRegister.Password,
                email = emailRegister.Text,
            });

            var AuthHwid = new HttpClient(new HttpClientHandler());
            var response = await AuthHwid.PutAsync(
                "https://account.gameportal.example/api/game/register/", new StringContent(Content, Encoding.UTF8, "application/json")
            );

            var json = await response.Content.ReadAsStringAsync();
            var resultAuth = JsonConvert.DeserializeObject<TrigLauncher>(json);

            if (!response.IsSuccessStatusCode)
            {
                // Hides all three error labels first so that errors from an earlier attempt
                // disappear.
                userErrorReturn.Visibility = Visibility.Hidden;
                passwordErrorReturn.Visibility = Visibility.Hidden;
                emailErrorReturn.Visibility = Visibility.Hidden;

                // Field is matched exactly; any other value shows no label but still returns
                // false.
                if (resultAuth.Field == "user")
                {
                    userErrorReturn.Visibility = Visibility.Visible;
                    userErrorReturn.Text = resultAuth.Detail;
                    userRegister.Focus();
                }

                if (resultAuth.Field == "password")
                {
                    passwordErrorReturn.Visibility = Visibility.Visible;
                    passwordErrorReturn.Text = resultAuth.Detail;
                    passwordRegister.Focus();
                }

                if (resultAuth.Field == "email")
                {
                    emailErrorReturn.Visibility = Visibility.Visible;
                    emailErrorReturn.Text = resultAuth.Detail;
                    emailRegister.Focus();
                }

                return false;
            }
            else
            {
                // Success echoes the email on the confirmation panel and switches the browser
                // page.
                dummyEmail.Content = emailRegister.Text;
                registerBox.Visibility = Visibility.Hidden;
                confirmationBox.Visibility = Visibility.Visible;
                Browser.Source = new Uri("http://launcher.gameportal.example/tr-register-completed/");
            }
            return true;
        }
    }
}
