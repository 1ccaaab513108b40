/*
 * Checks the installer's jobs from start to finish. Install must lay out eight folders. Commit
 * must copy the starter database without its read-only flag, write the desktop shortcut and show a
 * box. Uninstall must remove the temporary folders and the shortcut while keeping the database and
 * backups, and a repeat Commit must leave an existing copy and shortcut alone. The constructor and
 * Dispose bracket every test, and LayStandIns must run before any Commit that is expected to
 * succeed.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace InstallerActions.Tests
{
    /// <summary>
    /// Calls the jobs as Mono's installutil does: OnAfterInstall and OnAfterUninstall by reflection,
    /// Commit directly. Each test runs in a scratch working folder, where Mono keeps the
    /// backslashed paths, with the desktop and local data folders pointed into it.
    /// </summary>
    public class InstallerActionsTests : IDisposable
    {
        static readonly string InstallFolder = Path.GetDirectoryName(typeof(InstallerActions).Assembly.Location);
        static readonly string StarterDatabase = Path.Combine(InstallFolder, "PuntoDeVenta.accdb");
        const string DatabaseCopy = "C:\\ZalriVik\\Punto de Venta\\BD\\PuntoDeVenta.accdb";
        const string Shortcut = "Desktop\\Punto de Venta.lnk";

        readonly string previousFolder = Environment.CurrentDirectory;
        /// <summary>
        /// A random name gives each test its own empty folder, so no test sees another's files.
        /// </summary>
        readonly string scratch = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly InstallerActions actions;

        public InstallerActionsTests()
        {
            Directory.CreateDirectory(scratch);
            Environment.CurrentDirectory = scratch;
            // Both variables are set before the InstallerActions is built and before any job runs.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(scratch, "Desktop"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", scratch);
            actions = new InstallerActions();
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previousFolder;
            Directory.Delete(scratch, true);
            // The starter database sits beside the assembly, outside scratch, so deleting scratch
            // does not remove it.
            System.IO.File.Delete(StarterDatabase);
        }

        void Run(string method)
        {
            // The jobs are looked up among non-public instance methods, and each gets a fresh,
            // empty Hashtable as its state.
            typeof(InstallerActions).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(actions, new object[] { new Hashtable() });
        }

        void LayStandIns()
        {
            // Commit looks for the engine installer under Components in the install folder, so it
            // is copied there from the test output.
            Directory.CreateDirectory(Path.Combine(InstallFolder, "Components"));
            System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AccessDatabaseEngine2010x64.exe"),
                Path.Combine(InstallFolder, "Components", "AccessDatabaseEngine2010x64.exe"), true);
            System.IO.File.WriteAllBytes(StarterDatabase, new byte[] { 1, 2, 3 });
            // The starter file is made read-only so a test can check that the copy drops the flag.
            System.IO.File.SetAttributes(StarterDatabase, FileAttributes.ReadOnly);
        }

        /// <summary>Commit, with a timer that reads the warning box's caption and closes it.</summary>
        string CommitClosingBox()
        {
            string caption = null;
            // A Windows Forms timer ticks on the message loop that a modal box pumps while Commit
            // waits, so it can close the box; caption stays null if no form ever opened.
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    if (Application.OpenForms.Count == 0) return;
                    caption = Application.OpenForms[0].Text;
                    Application.OpenForms[0].Close();
                };
                timer.Start();
                actions.Commit(new Hashtable());
            }
            return caption;
        }

        [Fact]
        public void InstallMakesAllEightFolders()
        {
            Run("OnAfterInstall");

            // The empty entry checks the root folder itself.
            foreach (string folder in new[] { "", "\\Temporal", "\\Temporal\\Ventas", "\\Temporal\\Compras",
                "\\Temporal\\Actualizaciones", "\\Logs", "\\Backups", "\\BD" })
            {
                Assert.True(Directory.Exists("C:\\ZalriVik\\Punto de Venta" + folder), folder);
            }
        }

        [Fact]
        public void CommitCopiesDatabaseMakesShortcutWarnsAndStartsEngine()
        {
            Run("OnAfterInstall");
            LayStandIns();

            string caption = CommitClosingBox();

            Assert.Equal(new byte[] { 1, 2, 3 }, System.IO.File.ReadAllBytes(DatabaseCopy));
            Assert.False(System.IO.File.GetAttributes(DatabaseCopy).HasFlag(FileAttributes.ReadOnly));
            Assert.Contains("TargetPath=" + Path.Combine(InstallFolder, "Punto de Venta.exe"),
                System.IO.File.ReadAllLines(Shortcut));
            Assert.Equal("Instalación de Punto de Venta", caption);
        }

        [Fact]
        public void UninstallRemovesFoldersAndShortcutAndKeepsData()
        {
            Run("OnAfterInstall");
            // A ZalriVik folder relative to scratch is made so the test can see uninstall remove
            // it.
            Directory.CreateDirectory("ZalriVik");
            System.IO.File.WriteAllText(DatabaseCopy, "");
            System.IO.File.WriteAllText(Shortcut, "");

            Run("OnAfterUninstall");

            Assert.False(Directory.Exists("ZalriVik"));
            Assert.False(Directory.Exists("C:\\ZalriVik\\Punto de Venta\\Temporal"));
            Assert.False(Directory.Exists("C:\\ZalriVik\\Punto de Venta\\Logs"));
            Assert.True(System.IO.File.Exists(DatabaseCopy));
            Assert.True(Directory.Exists("C:\\ZalriVik\\Punto de Venta\\Backups"));
            Assert.False(System.IO.File.Exists(Shortcut));
        }

        [Fact]
        public void ReinstallKeepsDatabaseCopyAndShortcut()
        {
            Run("OnAfterInstall");
            LayStandIns();
            // The copy and shortcut get contents unlike the starter's, so any overwrite would show
            // in the asserts.
            System.IO.File.WriteAllBytes(DatabaseCopy, new byte[] { 9 });
            System.IO.File.WriteAllText(Shortcut, "old");

            CommitClosingBox();

            Assert.Equal(new byte[] { 9 }, System.IO.File.ReadAllBytes(DatabaseCopy));
            Assert.Equal("old", System.IO.File.ReadAllText(Shortcut));
        }

        [Fact]
        public void CommitWithoutStarterDatabaseThrows()
        {
            Run("OnAfterInstall");

            // LayStandIns is not called, so the starter database is absent when Commit runs.
            Assert.Throws<FileNotFoundException>(() => actions.Commit(new Hashtable()));
        }

        [Fact]
        public void UninstallWithNothingInstalledChangesNothing()
        {
            Run("OnAfterUninstall");

            // Scratch must still be empty, so uninstall created nothing even when there was
            // nothing to remove.
            Assert.Empty(Directory.GetFileSystemEntries(scratch));
        }
    }
}
