// Stand-in for AutoUnZipUpdater.exe, the updater that the update server hands out: says it was started, and from where.
class AutoUnZipUpdater
{
    static void Main()
    {
        System.Console.WriteLine("AutoUnZipUpdater started from " + typeof(AutoUnZipUpdater).Assembly.Location);
    }
}
