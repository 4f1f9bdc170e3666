using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Presentation_RC_Server
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        public Thread workerThread;
        
        public static int VERSION = 0;
        public static string UPDATE_LINK = "http://updates.example/prc/";

        public MainWindow()
        {
            InitializeComponent();
            loadIpAddress();
            Closed += MainWindow_Closed;
            workerThread = new Thread(loadInfo);
            workerThread.Start();
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            Environment.Exit(1);
        }

        public void loadIpAddress()
        {
            ip_text.Content = GetIp();
        }

        public static string GetIp()
        {
            using (Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
            {
                try
                {
                    // Connecting a UDP socket sends no packet; it only picks the route, so
                    // LocalEndPoint becomes the IPv4 address used for outbound traffic. If there
                    // is no route, the lookup falls back to the DNS host entry.
                    sock.Connect("8.8.8.8", 65530);
                }
                catch (SocketException)
                {
                    return GetLocalIPAddress();
                }
                IPEndPoint endPoint = sock.LocalEndPoint as IPEndPoint;
                return endPoint.Address.ToString();
            }
        }

        public static String GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            // This is reached only when the host has no IPv4 address. It is not caught on the
            // constructor's path.
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        private void connect_btn_Click(object sender, RoutedEventArgs e)
        {
            // The button text doubles as the state, so clicks while waiting or connected do not
            // bind port 2204 again.
            if (connect_btn.Content.Equals("Start"))
            {
                loadIpAddress();
                connect_btn.Content = "Waiting to connect...";
                workerThread = new Thread(openConnect);
                workerThread.Start();
            }
        }

        public void loadInfo() {
            try
            {
                string content;

                var request = WebRequest.Create("http://updates.example/prc/presentationrcserverversion");
                var response = request.GetResponse();
                using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    content = reader.ReadToEnd();
                }

                // The reply is expected as "version+message". For example, "3+New release" shows
                // the prompt because 3 > 0. Network or parse errors are silently ignored.
                string[] array = content.Split('+');
                if (Int32.Parse(array[0]) > VERSION)
                {
                    if (System.Windows.MessageBox.Show(array[1], "Update your program", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        System.Diagnostics.Process.Start(UPDATE_LINK);
                    }
                    
                }
            }
            catch (Exception) {
            }
        }
        

        public void openConnect()
        {
            Socket serverSocket = null;
            Socket socket = null;
            try
            {
                serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                serverSocket.Bind(new IPEndPoint(IPAddress.Any, 2204));
                serverSocket.Listen(1);

                socket = serverSocket.Accept();

                // This method runs on a worker thread, so the button is changed only through the
                // Dispatcher.
                Dispatcher.Invoke(DispatcherPriority.ContextIdle, new Action(delegate ()
                {
                    connect_btn.Content = "Connected";
                }));

                byte[] buffer;
                // Codes 1 to 5 send Down, Up, b, Esc and Shift+F5. A 0 ends the session, and other
                // values are ignored.
                do
                {

                    buffer = new byte[1024];
                    // Only the first byte is read. A fresh zeroed buffer each pass means a closed
                    // connection, which reads nothing, leaves 0 there and ends the loop.
                    socket.Receive(buffer);

                    var message = Encoding.UTF8.GetString(buffer);

                    // The US layout is forced before each keystroke so the SendKeys codes map to
                    // the intended keys.
                    System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(new System.Globalization.CultureInfo("en-US"));
                    if (buffer[0] == 1)
                    {
                        System.Windows.Forms.SendKeys.SendWait("{DOWN}");
                    }
                    if (buffer[0] == 2)
                    {
                        System.Windows.Forms.SendKeys.SendWait("{UP}");
                    }
                    if (buffer[0] == 3)
                    {
                        System.Windows.Forms.SendKeys.SendWait("{b}");
                    }
                    if (buffer[0] == 4)
                    {
                        System.Windows.Forms.SendKeys.SendWait("{ESC}");
                    }
                    if (buffer[0] == 5)
                    {
                        System.Windows.Forms.SendKeys.SendWait("+{F5}");
                    }
                } while (buffer[0] != 0);

                Dispatcher.Invoke(DispatcherPriority.ContextIdle, new Action(delegate ()
                {
                    connect_btn.Content = "Start";
                }));

                serverSocket.Close();
                socket.Close();
                serverSocket.Disconnect(false);
                socket.Disconnect(false);
                
            }
            catch (Exception)
            {
                // Resetting the button lets the user start a new listener after a failure.
                serverSocket?.Close();
                socket?.Close();
                Dispatcher.Invoke(DispatcherPriority.ContextIdle, new Action(delegate ()
                {
                    connect_btn.Content = "Start";
                }));
            }

        }
    }
}
