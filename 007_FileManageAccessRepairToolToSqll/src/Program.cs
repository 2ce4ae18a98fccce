/*
 * Calls FileManageAccessSync.SyncAllTableInfos once and exits when it returns.
 */
namespace FileManageAccessRepairToolToSqllite
{
    static class Program
    {
        static void Main()
        {
            new FileManageAccessSync().SyncAllTableInfos();
        }
    }
}
