using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using IWshRuntimeLibrary;
using System.Windows.Forms;

namespace InstallerActions
{
    /// <summary>
    /// Console entry point with an empty body; the installer work is in InstallerActions.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
        }
    }

    
    /// <summary>
    /// RunInstaller(true) lets the setup project find this class and call its overrides during
    /// install, commit and uninstall.
    /// </summary>
    [RunInstaller(true)]
    public class InstallerActions : Installer
    {
        // Companies Folder
        string CompaniesFolder= "C:\\ZalriVik";
        // Local Folders
        string LocalCompanyFolder= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalriVik");
        // App Folders
        string CompanyAppFolder = "C:\\ZalriVik\\Punto de Venta";
        string TemporaryFolder = "C:\\ZalriVik\\Punto de Venta\\Temporal";
        string SellingTemporaryFolder = "C:\\ZalriVik\\Punto de Venta\\Temporal\\Ventas";
        string BuyingTemporaryFolder = "C:\\ZalriVik\\Punto de Venta\\Temporal\\Compras";
        string UpdateTemporaryFolder = "C:\\ZalriVik\\Punto de Venta\\Temporal\\Actualizaciones";
        string LogsFolder = "C:\\ZalriVik\\Punto de Venta\\Logs";
        string BackupFolder = "C:\\ZalriVik\\Punto de Venta\\Backups";
        string DatabaseFolder = "C:\\ZalriVik\\Punto de Venta\\BD";

        // Delete folders after uninstall process.
        protected override void OnAfterUninstall(IDictionary savedState)
        {
            // Delete company folder located in C:\Users\UserName\APPDATA\Local
            if (Directory.Exists(LocalCompanyFolder))
            {
                // Recursive delete removes everything under the folder, including any data the app
                // stored there.
                Directory.Delete(LocalCompanyFolder, true);
            }

            // Delete temporary and logs folders located in C:\ZalriVik\Punto de Venta
            if (Directory.Exists(TemporaryFolder))
            {
                // The BD folder with the working database and the Backups folder are kept, so user
                // data survives uninstall and the upgrade that removes the previous version.
                Directory.Delete(TemporaryFolder, true);
            }

            if (Directory.Exists(LogsFolder))
            {
                Directory.Delete(LogsFolder, true);
            }

            // Delete desktop shortcut
            if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)+ "\\Punto de Venta.lnk"))
            {
                System.IO.File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\Punto de Venta.lnk");
            }
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            // Create main app folder
            if (!Directory.Exists(CompanyAppFolder))
            {
                // CreateDirectory also creates missing parents and does nothing if the folder
                // exists, so each step is safe to repeat on a reinstall.
                Directory.CreateDirectory(CompanyAppFolder);
            }

            // Create App Temporary Folder
            if (!Directory.Exists(TemporaryFolder))
            {
                Directory.CreateDirectory(TemporaryFolder);
            }

            // Create App Temporary Selling Folder
            if (!Directory.Exists(SellingTemporaryFolder))
            {
                Directory.CreateDirectory(SellingTemporaryFolder);
            }

            // Create App Temporary Buying Folder
            if (!Directory.Exists(BuyingTemporaryFolder))
            {
                Directory.CreateDirectory(BuyingTemporaryFolder);
            }

            // Create App Temporary Update Folder
            if (!Directory.Exists(UpdateTemporaryFolder))
            {
                Directory.CreateDirectory(UpdateTemporaryFolder);
            }

            // Create Logs Folder
            if (!Directory.Exists(LogsFolder))
            {
                Directory.CreateDirectory(LogsFolder);
            }

            // Create Backup Folder
            if (!Directory.Exists(BackupFolder))
            {
                Directory.CreateDirectory(BackupFolder);
            }

            // Create Database Folder
            if (!Directory.Exists(DatabaseFolder))
            {
                Directory.CreateDirectory(DatabaseFolder);
            }

        }
        /// <summary>
        /// Copying, shortcut creation and the engine installer run in Commit, after the folders
        /// made in OnAfterInstall exist; the copy needs the BD folder to be there already.
        /// </summary>
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState); // Realizar la confirmación.
            
            // The install folder is the one this assembly was installed to, wherever the user put it.
            string installFolder = Path.GetDirectoryName(GetType().Assembly.Location);

            // The starter database is copied out of the install folder so the app writes to a copy
            // under C:\ZalriVik, which uninstall keeps.
            string sourceFile = Path.Combine(installFolder, "PuntoDeVenta.accdb");
            string destinationFile = "C:\\ZalriVik\\Punto de Venta\\BD\\PuntoDeVenta.accdb";

            // Copy the database only if it doesn't exist yet.
            if (!System.IO.File.Exists(destinationFile))
            {
                // Copy throws if the source is absent; an existing destination is never
                // overwritten, so a reinstall keeps the user's data.
                System.IO.File.Copy(sourceFile, destinationFile);

                // Quitar Read-Only.
                System.IO.File.SetAttributes(destinationFile, FileAttributes.Normal);
            }

            // Modificar los permisos del Archivo (ReadOnly).
            // Read-Only.
            System.IO.File.SetAttributes(destinationFile, FileAttributes.Normal);

            // Crear el Acceso directo de la Aplicación.
            if (!System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\Punto de Venta.lnk"))
            {
                // The shortcut is only created when none exists, so an existing shortcut keeps its
                // old target and icon.
                WshShell wsh = new WshShell();
                IWshRuntimeLibrary.IWshShortcut shortcut = wsh.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\Punto de Venta.lnk") as IWshRuntimeLibrary.IWshShortcut;

                shortcut.Arguments = "";
                shortcut.TargetPath = Path.Combine(installFolder, "Punto de Venta.exe");
                // A value of 1 opens the program in a normal window.
                shortcut.WindowStyle = 1;
                shortcut.Description = "Punto de Venta - Acceso directo";
                shortcut.WorkingDirectory = installFolder;
                shortcut.IconLocation = Path.Combine(installFolder, "Icons\\SystemIcon.ico");
                shortcut.Save();
            }

            // Ejecutar el Instalador del Engine de Microsoft.

            MessageBox.Show("A continuación se abrirá el instalador del componente redistribuible del motor de base de datos de Microsoft Access (Microsoft Office Access database engine 2010). Si ya lo tienes instalado, omite este paso. " +
            "\n\n Sin este componente, Punto de Venta no funcionará.", "Instalación de Punto de Venta", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);


            // Runs after the message box is dismissed and does not wait for the engine installer
            // to finish, so Commit returns while it may still be running.
            Process.Start(Path.Combine(installFolder, "Components\\AccessDatabaseEngine2010x64.exe"));
        }

    }
}
