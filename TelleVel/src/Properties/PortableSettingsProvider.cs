/*
 * Stores application settings in a single XML file next to the running executable.
 * GetPropertyValues and SetPropertyValues both go through GetSettingRootNode, which picks the User
 * or Application element under the root element. For settings that IsRoamingSetting rejects, it
 * then picks a child element named after the machine. Each setting is an element named after it,
 * holding its serialized text. The document and the located nodes are cached in fields on first
 * use, and SetPropertyValues saves the whole document after applying every value.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO;
using System.Security.Principal;
using System.Xml;

namespace TelleVel.Properties
{
    /// <summary>
    /// https://stackoverflow.com/questions/1263959/can-an-applications-movement-folder-be-expected-to-exist-in-the-assemblylocation/1264225#1264225
    /// </summary>
    public class PortableSettingsProvider : SettingsProvider
    {
        #region Constants
        protected readonly string SettingsRootName = Resources.PortableSettingsProvider_SettingsRootName_Settings;
        protected readonly string ApplicationNodeName = Resources.PortableSettingsProvider_ApplicationNodeName_Application;
        protected readonly string UserNodeName = Resources.PortableSettingsProvider_UserNodeName_User;
        #endregion

        #region Cached members
        private XmlDocument xmlDocument = null;
        private XmlNode applicationNode = null;
        private XmlNode userNode = null;
        /// <summary>
        /// Tri-state flag for the application node lookup: -1 means not yet searched, 0 means
        /// searched and absent, 1 means found. It lets GetApplicationNode skip repeated searches
        /// when the element does not exist, which a null check on applicationNode alone cannot tell
        /// apart.
        /// </summary>
        private sbyte hasApplicationNode = -1;
        #endregion

        #region Static members
        public static ProcessModule GetProcessModule() { return Process.GetCurrentProcess().MainModule; }
        public static FileVersionInfo GetProcessFileVersion() { return GetProcessModule().FileVersionInfo; }
        public static string GetProcessFileName() { string filePath = GetProcessModule().FileName; string absolutPath = Path.GetFullPath(filePath); return absolutPath; }
        /// <summary>
        /// Prefers the product name from the executable's version resource. When that name is blank
        /// after trimming, it falls back to the executable file name without its extension, so
        /// App.exe gives App.
        /// </summary>
        public static string GetProcessApplicationName() { string appName = GetProcessFileVersion().ProductName.Trim(); if (appName.Length > 0) return appName; else {  string processName = Path.GetFileNameWithoutExtension(GetProcessFileName()); return processName; } }
        public static string GetProcessPath() { return Path.GetDirectoryName(GetProcessFileName()); }
        /// <summary>
        /// Resolves subDirectory against the executable's folder. When that directory is missing,
        /// it is created if canCreate is true; otherwise the executable's folder itself is
        /// returned, so the result may not be the requested directory.
        /// </summary>
        public static string GetProcessSubDirectory(string subDirectory, bool canCreate = false)
        {
            string processPath = GetProcessPath();
            string path = GetAbsolutePath(processPath, subDirectory);
            if (!Directory.Exists(path))
            {
                if (canCreate) { Directory.CreateDirectory(path); }
                else { path = processPath; }
            }
            return path;
        }

        /// <summary>
        /// Expresses path relative to root, treating an empty root as the executable's folder. On
        /// Windows, root C:\App and path data\x.xml first become C:\App\data\x.xml, and root gains
        /// a trailing separator so Uri treats it as a folder. MakeRelativeUri then yields
        /// data/x.xml, which is returned as data\x.xml after the slashes are swapped and escapes
        /// such as %20 are decoded.
        /// </summary>
        public static string GetRelativePath(string root, string path)
        {
            if (string.IsNullOrEmpty(path)) { if (string.IsNullOrEmpty(root)) return "."; else if (Path.IsPathRooted(root)) return "."; else return root; }

            if (string.IsNullOrEmpty(root)) { root = GetProcessPath(); }
            else { if (root.Equals(path)) return "."; root = GetAbsolutePath(null, root); }

            path = GetAbsolutePath(root, path);

            if (root.Equals(path)) return ".";
            else
            {
                char directorySeparator = Path.DirectorySeparatorChar;
                if (!root.EndsWith("" + directorySeparator)) { root += directorySeparator; }
                Uri rootUri = new Uri(root);
                Uri pathUri = new Uri(path);
                Uri relativeUri = rootUri.MakeRelativeUri(pathUri);
                string relativePath = Uri.UnescapeDataString(relativeUri.ToString().Replace('/', directorySeparator));
                return relativePath;
            }
        }

        public static string GetAbsolutePath(string root, string path)
        {
            if (string.IsNullOrEmpty(path)) { if (string.IsNullOrEmpty(root)) return GetProcessPath(); else return Path.GetFullPath(root); }
            if (string.IsNullOrEmpty(root)) root = GetProcessPath(); else root = GetAbsolutePath(null, root);
            string absolutePath;
            // A path starting with a separator is anchored at the drive root of root, not at root
            // itself: root C:\App with path \logs gives C:\logs. Other relative paths are joined
            // to root and rooted paths pass through unchanged. GetFullPath then collapses segments
            // such as ..
            if (path[0] == Path.DirectorySeparatorChar) { absolutePath = Path.Combine(Path.GetPathRoot(root), path.Substring(1)); }
            else if (!Path.IsPathRooted(path)) { absolutePath = Path.Combine(root, path); }
            else { absolutePath = path; }
            absolutePath = Path.GetFullPath(absolutePath);
            return absolutePath;
        }
        #endregion

        #region SettingsProvider
        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            if (string.IsNullOrEmpty(name)) name = this.GetType().Name;
            base.Initialize(name, config);

        }

        public override string ApplicationName { get { return GetApplicationName(); } set { } }

        /// <summary>
        /// Builds one value per requested property with IsDirty false and the stored text as
        /// SerializedValue, leaving deserialization to the settings base class. Settings absent
        /// from the file come back as their default value's text, or as an empty string.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (object obj in collection)
            {
                SettingsProperty prop = obj as SettingsProperty;
                SettingsPropertyValue value = new SettingsPropertyValue(prop) { IsDirty = false, SerializedValue = GetValue(prop) };
                values.Add(value);
            }
            return values;
        }

        /// <summary>
        /// Writes every value into the cached document, creating missing elements, then saves the
        /// whole document to GetSettingsFullPath. Values for which SetValue finds no root node are
        /// skipped and not persisted.
        /// </summary>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            foreach (object obj in collection)
            {
                SettingsPropertyValue value = obj as SettingsPropertyValue;
                SetValue(value);
            }
            if (xmlDocument != null)
            {
                string fullPath = GetSettingsFullPath();
                xmlDocument.Save(fullPath);
            }
        }
        #endregion

        #region Assembly specific
        protected virtual string GetProcessExecutable() { return GetProcessFileName(); }
        protected virtual string GetApplicationName() { return GetProcessApplicationName(); }
        protected virtual string GetSettingsFileName() { string processFile = GetProcessExecutable(); string processFileTitle = Path.GetFileNameWithoutExtension(processFile); processFileTitle += Resources.PortableSettingsProvider_GetSettingsFileName__settings; return processFileTitle; }
        protected virtual string GetSettingsDirectory() { string processFile = GetProcessExecutable(); string directory = Path.GetDirectoryName(processFile); return directory; }
        protected virtual string GetSettingsFullPath() { string fullPath = Path.Combine(GetSettingsDirectory(), GetSettingsFileName()); return fullPath; }
        #endregion

        #region Document access
        /// <summary>
        /// Loads the settings file on the first call and caches the result. Any load failure, such
        /// as a missing file or malformed XML, is swallowed. The document is then left empty except
        /// for an XML declaration, so the next save replaces the file's contents.
        /// </summary>
        protected XmlDocument GetDocument()
        {
            if (xmlDocument == null)
            {
                xmlDocument = new XmlDocument();

                try
                {
                    string fullPath = GetSettingsFullPath();
                    xmlDocument.Load(fullPath);
                }
                catch
                {
                    XmlDeclaration xmlDecl = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
                    xmlDocument.AppendChild(xmlDecl);
                }
            }
            return xmlDocument;
        }

        protected XmlNode GetSettingsNode(bool canCreate = false)
        {
            XmlDocument xmlDocument = GetDocument();
            XmlNode xmlSettings = xmlDocument.SelectSingleNode(SettingsRootName);
            if (xmlSettings == null & canCreate)
            {
                xmlSettings = xmlDocument.CreateNode(XmlNodeType.Element, SettingsRootName, string.Empty);
                xmlDocument.AppendChild(xmlSettings);
            }
            return xmlSettings;
        }

        /// <summary>
        /// Searches for the Application element only once and never creates it. Application-scoped
        /// settings are therefore readable only when the file already contains this element, and
        /// without it SetValue has nowhere to write them.
        /// </summary>
        protected XmlNode GetApplicationNode()
        {
            if (applicationNode == null && hasApplicationNode < 0)
            {
                XmlNode xmlSettings = GetSettingsNode(false);
                if (xmlSettings != null) { applicationNode = xmlSettings.SelectSingleNode(ApplicationNodeName); }
                hasApplicationNode = (sbyte)(applicationNode == null ? 0 : 1);
            }
            return applicationNode;
        }

        /// <summary>
        /// Creates the root and User elements on demand when canCreate is true.
        /// xmlDocument.CreateNode relies on GetSettingsNode having already filled the field through
        /// GetDocument. A null result is not cached, so a later call with canCreate true can still
        /// create the node.
        /// </summary>
        protected XmlNode GetUserNode(bool canCreate = false)
        {
            if (userNode == null)
            {
                XmlNode xmlSettings = GetSettingsNode(canCreate);
                if (xmlSettings != null)
                {
                    userNode = xmlSettings.SelectSingleNode(UserNodeName);
                    if (userNode == null & canCreate)
                    {
                        userNode = xmlDocument.CreateNode(XmlNodeType.Element, UserNodeName, string.Empty);
                        xmlSettings.AppendChild(userNode);
                    }
                }
            }
            return userNode;
        }
        #endregion

        #region Setting
        protected bool IsUserSetting(SettingsProperty setting)
        {
            bool isUserSetting = setting.Attributes[typeof(UserScopedSettingAttribute)] is UserScopedSettingAttribute;
            return isUserSetting;
        }

        protected static bool IsRoamingSetting(SettingsProperty setting)
        {
            SettingsManageabilityAttribute manageability = setting.Attributes[typeof(SettingsManageabilityAttribute)] as SettingsManageabilityAttribute;
            // True only when a SettingsManageabilityAttribute is present and its Manageability
            // lacks the Roaming flag. A setting without the attribute gives false, which routes it
            // to the machine-specific branch of GetSettingRootNode.
            bool isRoamingSetting = manageability != null && (manageability.Manageability & SettingsManageability.Roaming) == 0;
            return isRoamingSetting;
        }

        /// <summary>
        /// Chooses the parent element for a setting: User or Application, then, when
        /// IsRoamingSetting is false, a child named Environment.MachineName, so one file holds
        /// separate values per computer. The machine node is created only for user settings when
        /// canCreate is true. Otherwise a missing machine node yields null, and reads fall back to
        /// the default value.
        /// </summary>
        protected XmlNode GetSettingRootNode(SettingsProperty setting, bool canCreate = false)
        {
            bool isUserValue = IsUserSetting(setting);
            XmlNode applicationNode;
            if (isUserValue) { applicationNode = GetUserNode(canCreate); }
            else { applicationNode = GetApplicationNode(); }

            if (applicationNode == null) return null;

            else if (!IsRoamingSetting(setting))
            {
                string machineName = Environment.MachineName;
                XmlNode machineNode = applicationNode.SelectSingleNode(machineName);
                if (machineNode == null)
                {
                    if (canCreate & isUserValue)
                    {
                        machineNode = xmlDocument.CreateNode(XmlNodeType.Element, machineName, string.Empty);
                        applicationNode.AppendChild(machineNode);
                    }
                }
                return machineNode;
            }

            else return applicationNode;
        }

        protected string GetValue(SettingsProperty setting)
        {
            XmlNode valueNode = null;
            XmlNode rootNode = GetSettingRootNode(setting, false);

            if (rootNode != null)
            {
                valueNode = rootNode.SelectSingleNode(setting.Name);
            }
            if (valueNode != null)
            {
                return valueNode.InnerText;
            }
            else
            {
                object defaultValue = setting.DefaultValue;
                if (defaultValue != null) return defaultValue.ToString();
                else return string.Empty;
            }
        }

        /// <summary>
        /// A null SerializedValue is stored as an empty string. GetValue later returns that empty
        /// string rather than the default, because the element now exists.
        /// </summary>
        protected void SetValue(SettingsPropertyValue settingsPropertyValue)
        {
            XmlNode rootNode = GetSettingRootNode(settingsPropertyValue.Property, true);
            if (rootNode == null) return;
            string settingName = settingsPropertyValue.Name;
            XmlNode valueNode = rootNode.SelectSingleNode(settingName);

            if (valueNode == null)
            {
                valueNode = xmlDocument.CreateElement(settingName);
                rootNode.AppendChild(valueNode);
            }

            valueNode.InnerText = settingsPropertyValue.SerializedValue != null ? settingsPropertyValue.SerializedValue.ToString() : string.Empty;
        }
        #endregion
    }
}
