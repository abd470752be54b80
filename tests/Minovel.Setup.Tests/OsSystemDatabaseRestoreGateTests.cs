using Minovel.OS.Contracts.Installation;

namespace Minovel.Setup.Tests;

/// <summary>The restore lock gate reads the lock file's sharing through the Windows file APIs, so it is checked here.</summary>
public class OsSystemDatabaseRestoreGateTests
{
    [Fact]
    public void Restore_is_active_only_while_the_lock_file_is_held_exclusively()
    {
        var path = Path.Combine(UpdateMaintenanceGate.DirectoryPath, OsSystemDatabaseRestoreGate.FileName);
        Directory.CreateDirectory(UpdateMaintenanceGate.DirectoryPath);
        File.Delete(path);

        var missing = OsSystemDatabaseRestoreGate.IsActive();
        bool held;
        using (new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
        {
            held = OsSystemDatabaseRestoreGate.IsActive();
        }
        var released = OsSystemDatabaseRestoreGate.IsActive();
        File.Delete(path);

        Assert.Equal((false, true, false), (missing, held, released));
    }
}
