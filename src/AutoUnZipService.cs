using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Timers;
using Microsoft.Win32;
using System.Net;
using System.Threading;
using System.Diagnostics.CodeAnalysis;

using System.Windows.Forms;

namespace AutoUnZipService
{
    public class AutoUnZipService : ServiceBase
    {
        Thread startThread;
        DateTime lastUpdateCheck;
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId="components")]
        private System.ComponentModel.IContainer components = null;

        public AutoUnZipService()
        {
            InitializeComponent();
            this.lastUpdateCheck = DateTime.Now.AddDays(-1);
        }

        protected override void OnStart(string[] args)
        {
            startThread = new Thread(() =>
                {
                    while (true)
                        {
                            RunMonitor();
                            Thread.Sleep(7200000);
                            }
                    });
            startThread.Start();
        }

        protected override void OnStop()
        {
            startThread.Abort();
        }

        public void RunMonitor()
        {
            if ((DateTime.Now - this.lastUpdateCheck).TotalHours > 0)
            {
                
                //Check for Updates

                try
                {

                    using (WebClient webClient = new WebClient())
                    {

                        string latestVersion =
                            webClient.DownloadString("http://updates.example/version.txt");

                        System.Version version = System.Reflection.Assembly.
                        GetExecutingAssembly().GetName().Version;

                        double myVersion = version.Major + version.Minor / 10.0;

                        string myVersionString = myVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);

                        if (latestVersion.Trim() != myVersionString)
                        {
                            //Update the application
                            string tempLocation = Path.GetTempFileName();
                            File.Delete(tempLocation);

                            tempLocation += ".exe";

                            webClient.DownloadFile("http://updates.example/AutoUnZipUpdater.exe",
                                tempLocation);

                            System.Diagnostics.Process.Start(tempLocation);

                        }
                    }

                }
                catch
                {
                    //unable to update
                }


                this.lastUpdateCheck = DateTime.Now;
            }


            RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

            if (!reg.GetValueNames().Contains("AutoUnZip"))
            {
                //register app to run at system start
                reg.SetValue("AutoUnZip", "\"" +
                    Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "AutoUnZipStartup.exe") + "\"");
            }
            reg.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
    }
}
