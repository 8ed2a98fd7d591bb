using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;

namespace lanbenia.pnds.installer.customactions
{
    [RunInstaller(true)]
    public partial class PndsInstaller : Installer
    {
        public PndsInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wird nach der Installation aufgerufen.
        /// Hier setzen wir Vollzugriff für 'Jeder' auf den Installationsordner und alle Unterverzeichnisse.
        /// </summary>
        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);

            // Ziel-Verzeichnis ermitteln
            string installPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Rekursiv Berechtigung setzen
            GrantToAllSubDirs(installPath);
        }

        private void GrantToAllSubDirs(string path)
        {
            // Directory info
            var dirInfo = new DirectoryInfo(path);
            var ds = dirInfo.GetAccessControl();

            // Hole SID für 'Jeder' (WorldSid)
            var everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

            // Vollzugriff, Vererbung (ContainerInherit, ObjectInherit)
            ds.AddAccessRule(new FileSystemAccessRule(
                everyoneSid,
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit,
                AccessControlType.Allow));

            dirInfo.SetAccessControl(ds);

            // Rekursiv für alle Unterverzeichnisse
            foreach (string subDir in Directory.GetDirectories(path))
            {
                GrantToAllSubDirs(subDir);
            }
        }
    }
}
