/*
 * Reports whether an operating-system database restore is running by probing a lock file in the
 * update maintenance directory; on non-Windows platforms it always reports inactive.
 */
namespace Minovel.OS.Contracts.Installation;

public static class OsSystemDatabaseRestoreGate
{
    public const string FileName = "os-database-restore.lock";

    public static bool IsActive()
    {
        if (!OperatingSystem.IsWindows())
        {
            return false;
        }

        // A successful open means no process holds the file exclusively, so the restore is
        // inactive, while a sharing or access failure means active. The missing-file catches must
        // stay ahead of IOException, because both derive from it.
        try
        {
            using var stream = new FileStream(
                Path.Combine(UpdateMaintenanceGate.DirectoryPath, FileName),
                FileMode.Open,
                FileAccess.Read,
                FileShare.ReadWrite);
            return false;
        }
        catch (FileNotFoundException)
        {
            return false;
        }
        catch (DirectoryNotFoundException)
        {
            return false;
        }
        catch (IOException)
        {
            return true;
        }
        catch (UnauthorizedAccessException)
        {
            return true;
        }
    }
}
