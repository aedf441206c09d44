using System.ServiceProcess;

namespace AutoUnZipService {
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main() {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] { new AutoUnZipService() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
