/*
 * Keeps a NanoJ program as three blob data entries: the project with its files, a binary and an
 * application configuration. AddDataEntry and the Create helpers point the typed properties at
 * those entries by name, and Repair drops any other entry and recreates missing ones. Init runs
 * Repair, then unzips the project blob into ProjectModel and writes its files into ProjectFolder.
 * ProcessBeforeSave sets the publish status from the saving container, lets an open editor flush
 * this project, and calls StoreSourceCode, which packs ProjectModel back into the blob in the
 * layout Init reads.
 */
using DeviceObjectDictionary;
using TelleVel.Common;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.ViewModels;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using Newtonsoft.Json;
using lanbenia.pnds.model.dto;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.pnds.viewmodel;
using lanbenia.techbase.filesystem;
using LanbeniaCodeEditor.Models;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace TelleVel.ViewModels.ProjectComponents
{
    [Serializable]
    public class NanoJModuleEntry : ComplexModuleEntry, IInitiiable, IProcessableBeforeSaving, IRepairable
    {
        #region LogicProperties


        private string projectName;
        private ProjectModel projectModel;
        private NanoJProjectStatusEnum nanoJProjectStatus;


        /// <summary>
        /// IsPublished steers ProcessBeforeSave: it sets the status and can clear the packed
        /// source.
        /// </summary>
        [XmlElement] public bool IsInDeveloping { get; set; }
        [XmlElement] public bool IsPublished { get; set; }
        [XmlElement] public bool IsValidated { get; set; }
        /// <summary>
        /// Only a changed value sets isModified and raises the change notice; assigning the same
        /// name does neither.
        /// </summary>
        [XmlElement]
        public string ProjectName
        {
            get => projectName;
            set
            {
                if (projectName != value)
                {
                    projectName = value;
                    isModified = true;
                    RaisePropertyChanged("ProjectName");
                }
            }
        }
        /// <summary>
        /// Init copies this into ProjectModel.Version, overriding the version stored inside the
        /// packed project.
        /// </summary>
        [XmlElement] public string ProjecVersion { get; set; }
        /// <summary>
        /// Not serialized, so it must be set before Init. A null folder makes Split throw inside
        /// the try, and loading stops at that point with the error logged.
        /// </summary>
        [XmlIgnore] public string ProjectFolder { get; set; }
        /// <summary>
        /// Unlike ProjectName, this raises the notice on every assignment and does not touch
        /// isModified.
        /// </summary>
        [XmlElement]
        public NanoJProjectStatusEnum NanoJProjectStatus
        {
            get => nanoJProjectStatus;
            set
            {
                nanoJProjectStatus = value;
                RaisePropertyChanged("NanoJProjectStatus");
            }
        }


        #endregion

        #region ViewInterface
        /// <summary>
        /// Not serialized directly; it travels packed inside SourceCodeDataEntry and is rebuilt
        /// from there by Init.
        /// </summary>
        [XmlIgnore]
        public ProjectModel ProjectModel
        {
            get => projectModel;
            set
            {
                projectModel = value;
                RaisePropertyChanged("ProjectModel");
            }
        }

        #endregion

        #region DataEntries
        /// <summary>
        /// These three also live in DataEntries; after deserializing they are null until Init or
        /// AddDataEntry matches them by name.
        /// </summary>
        [XmlIgnore]
        public BlobDataEntry SourceCodeDataEntry { get; set; } // Represent the source code
        [XmlIgnore]
        public BlobDataEntry BinaryDataEntry { get; set; }
        [XmlIgnore]
        public BlobDataEntry ConfigurationsDataEntry { get; set; }
        #endregion

        /// <summary>
        /// The placeholder ProjectModel keeps the property non-null before Init replaces it.
        /// </summary>
        public NanoJModuleEntry()
        {
            Type = ModuleEntryType.NanoJ;
            ClassVersion = 2;
            IsInDeveloping = true; // when we create a module this project start in development mode
            ProjectModel = new ProjectModel { Name = string.Empty, Version = "1.0.0" };
        }
        /// <summary>
        /// Matches trimmed, lower-cased names, so " Main.c" finds "main.c". It returns the first
        /// match, or null when there is no model, no file list or no match.
        /// </summary>
        public FileModel GetFileFromProjectByName(string fileNameInProject)
        {
            return ProjectModel?.ProjectFiles?.FirstOrDefault(file => file.Name.Trim().ToLower() == fileNameInProject.Trim().ToLower());
        }

        /// <summary>
        /// The entry is added first, then picked up by its name. A named entry that is not a
        /// BlobDataEntry sets its property to null, and other names are only added.
        /// </summary>
        public override void AddDataEntry(DataEntryBase entry, ObjectDictionary DeviceDictionary = null)
        {

            base.AddDataEntry(entry);
            if (entry.Name == Resources.NanoJModuleEntry_AddDataEntry_Project)
            {
                SourceCodeDataEntry = entry as BlobDataEntry;
            }
            else if (entry.Name == Resources.NanoJModuleEntry_AddDataEntry_Binary)
            {
                BinaryDataEntry = entry as BlobDataEntry;
            }
            else if (entry.Name == Resources.NanoJModuleEntry_AddDataEntry_Application_configuration)
            {
                ConfigurationsDataEntry = entry as BlobDataEntry;
            }
        }

        /// <summary>
        /// Each property is set before its add, so AddDataEntry assigns the same object back. The
        /// adds run in the order project, binary, configuration.
        /// </summary>
        public override void CreateDefaultDataEntries()
        {
            SourceCodeDataEntry = new BlobDataEntry { Name = Resources.NanoJModuleEntry_AddDataEntry_Project, Value = null, Unit = Unit.Hertz };
            BinaryDataEntry = new BlobDataEntry { Name = Resources.NanoJModuleEntry_AddDataEntry_Binary, Value = null, Unit = Unit.Hertz };
            ConfigurationsDataEntry = new BlobDataEntry { Name = Resources.NanoJModuleEntry_AddDataEntry_Application_configuration, Value = null, Unit = Unit.Hertz };
            NanoJProjectStatus = NanoJProjectStatusEnum.New;
            AddDataEntry(SourceCodeDataEntry);
            AddDataEntry(BinaryDataEntry);
            AddDataEntry(ConfigurationsDataEntry);

        }

        public override Item Clone(Item item = null, bool newID = false)
        {
            // Assigning ProjectName through its setter marks the clone modified whenever the name
            // differs from what the clone held. ProjectModel is cloned only when present.
            NanoJModuleEntry clone = (NanoJModuleEntry)item ?? new NanoJModuleEntry();
            clone = (NanoJModuleEntry)base.Clone(clone, newID);
            clone.IsInDeveloping = IsInDeveloping;
            clone.IsPublished = IsPublished;
            clone.IsValidated = IsValidated;
            clone.ProjectName = ProjectName;
            clone.ProjecVersion = ProjecVersion;
            clone.ProjectFolder = ProjectFolder;
            clone.NanoJProjectStatus = NanoJProjectStatus;
            clone.ProjectModel = projectModel != null ? ProjectModel.Clone() : null;
            return clone;
        }

        public void Init()
        {
            // Repair runs first so that only entries with the three blob names remain and any
            // missing one exists before the loop casts every entry to BlobDataEntry.
            Repair(null);
            foreach (BlobDataEntry dataEntry in DataEntries)
            {
                switch (dataEntry.Name)
                {
                    case "Project":
                        SourceCodeDataEntry = dataEntry;
                        if (SourceCodeDataEntry != null && SourceCodeDataEntry.Value != null && SourceCodeDataEntry.Value.Length != 0)
                        {
                            try
                            {
                                // The blob is zipped UTF-8 JSON of a list of name/content pairs.
                                // Element 0 holds the project as JSON, and each later element is
                                // one file. An empty list throws at index 0 and ends up in the
                                // catch.
                                List<NameContentModel> nameContentList = JsonConvert.DeserializeObject<List<NameContentModel>>(System.Text.Encoding.UTF8.GetString(DataCompressing.Unzip(this.SourceCodeDataEntry.Value)));

                                this.ProjectModel = JsonConvert.DeserializeObject<ProjectModel>(System.Text.Encoding.UTF8.GetString(nameContentList[0].Content));
                                this.ProjectModel.Version = this.ProjecVersion;
                                this.ProjectModel.Directory = this.ProjectFolder;
                                // Splits on backslashes and deletes the folder's top-level files
                                // only when the last segment is "NanoJ project". The same folder
                                // written with a trailing backslash splits to an empty last
                                // segment, and nothing is deleted.
                                var folderpathSplit = this.ProjectFolder.Split('\\');
                                if (folderpathSplit.Last() == "NanoJ project")
                                {
                                    var projectFilesToDelete = Directory.GetFiles(this.ProjectFolder);
                                    foreach (var fileToDelete in projectFilesToDelete)
                                    {
                                        File.Delete(fileToDelete);
                                    }
                                }

                                // The deserialized JSON may leave this list null; it is set to an
                                // empty list before any files are added.
                                if (ProjectModel.FilesRelativeNames == null)
                                {
                                    ProjectModel.FilesRelativeNames = new List<string>();
                                }

                                // Starts at 1 because element 0 is the project. Only the file name
                                // is kept, so a stored name like sub\main.c is added as main.c in
                                // ProjectFolder.
                                for (int i = 1; i < nameContentList.Count; i++)
                                {
                                    this.ProjectModel.AddFile(new FileModel { Directory = this.ProjectFolder, Name = System.IO.Path.GetFileName(nameContentList[i].Name) }, null, System.Text.Encoding.UTF8.GetString(nameContentList[i].Content));
                                }
                            }
                            catch (Exception e)
                            {
                                // On any failure the message is logged, and ProjectModel keeps
                                // whatever had been assigned before the failure.
                                Log.Error(String.Format(Resources.NanoJModuleEntry_Init_, e.Message));
                            }
                        }
                        else
                        {
                            // An empty or missing blob gives a fresh model named after this entry,
                            // with a 25-character name limit.
                            this.ProjectModel = new ProjectModel { Name = this.ProjectName, Version = this.ProjecVersion, NameMaxLength = 25 };
                        }

                        break;
                    case "Binary":
                        BinaryDataEntry = dataEntry;
                        break;
                    case "Application configuration":
                        ConfigurationsDataEntry = dataEntry;
                        break;
                }



            }
        }

        public void ProcessBeforeSave(DataStructure sender=null)
        {
            // Saving inside a project or system keeps the source. Any other sender, null included,
            // marks the status as under development and clears the packed source.
            if (IsPublished)
            {
                if (sender is ZenneTraProject || sender is ZenneTraSystem)
                {
                    NanoJProjectStatus = NanoJProjectStatusEnum.Published;
                }
                else
                {
                    NanoJProjectStatus = NanoJProjectStatusEnum.PublishedUnderDevelopment;
                    SourceCodeDataEntry.Value = null;
                }
            }

            // Only when the code editor is showing this very model does its refresh run and then
            // StoreProject. Otherwise the files are packed as they are.
            if (ProjectModel.IsModified == true)
            {
                ViewModelLocator viewModelLocator = new ViewModelLocator();
                if (viewModelLocator.CodeEditorViewModel.Project == this.ProjectModel)
                {
                    viewModelLocator.CodeEditorViewModel.ProjectFilesRefreeshTextContent();
                    viewModelLocator.CodeEditorViewModel.CommandsExecutor.StoreProject(ProjectModel);
                }
            }

            // The program's files, as edited (stored from the editor or not), go with the project; a
            // published project exported on its own leaves its source out.
            if (!IsPublished || SourceCodeDataEntry.Value != null)
            {
                // SourceCodeDataEntry must exist here, through Init or CreateDefaultDataEntries,
                // or the call throws.
                StoreSourceCode();
            }


        }

        /// <summary>
        /// Packs the project into the source code entry the way Init reads it: the project as JSON,
        /// then each file under its name, all zipped.
        /// </summary>
        public void StoreSourceCode()
        {
            var nameContentList = new List<NameContentModel> { new NameContentModel { Name = ProjectModel.Name, Content = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(ProjectModel)) } };
            // ProjectFiles must not be null, and a file whose Content is null makes
            // Encoding.GetBytes throw. Files are stored under RelativeName when set, otherwise
            // under Name.
            nameContentList.AddRange(ProjectModel.ProjectFiles.Select(file => new NameContentModel { Name = file.RelativeName ?? file.Name, Content = Encoding.UTF8.GetBytes(file.Content) }));
            SourceCodeDataEntry.Value = DataCompressing.Zip(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(nameContentList)));
        }

        /// <summary>
        /// The param argument is not used.
        /// </summary>
        public void Repair(object param)
        {
            for (int i = 0; i < DataEntries.Count; i++)
            {
                if (DataEntries[i].Name != Resources.NanoJModuleEntry_AddDataEntry_Binary
                    && DataEntries[i].Name != Resources.NanoJModuleEntry_AddDataEntry_Project
                    && DataEntries[i].Name != Resources.NanoJModuleEntry_AddDataEntry_Application_configuration)
                {
                    RemoveDataEntry(DataEntries[i]);
                    // Steps back after a removal so the entry that shifts into slot i is checked
                    // too. With [Project, X, Y], X is removed at i=1 and Y, now at 1, is checked
                    // next.
                    i--;
                }
            }
            if (DataEntries.FirstOrDefault(de => de.Name == Resources.NanoJModuleEntry_AddDataEntry_Project) == null)
            {
                CreateSourceCodeDataEntry();
            }
            if (DataEntries.FirstOrDefault(de => de.Name == Resources.NanoJModuleEntry_AddDataEntry_Binary) == null)
            {
                CreateBinaryDataEntry();
            }
            if (DataEntries.FirstOrDefault(de => de.Name == Resources.NanoJModuleEntry_AddDataEntry_Application_configuration) == null)
            {
                CreateApplicationConfigurationDataEntry();
            }
        }



        #region PrivateMethodsToCreateDefaultDataEntries
        /// <summary>
        /// Each helper adds an entry only while its property is still null. An entry already held
        /// by the property is not added again.
        /// </summary>
        private void CreateSourceCodeDataEntry()
        {
            if (SourceCodeDataEntry == null)
            {
                SourceCodeDataEntry = new BlobDataEntry { Name = Resources.NanoJModuleEntry_AddDataEntry_Project, Value = null, Unit = Unit.Hertz };
                AddDataEntry(SourceCodeDataEntry);
            }
        }

        private void CreateBinaryDataEntry()
        {
            if (BinaryDataEntry == null)
            {
                BinaryDataEntry = new BlobDataEntry { Name = Resources.NanoJModuleEntry_AddDataEntry_Binary, Value = null, Unit = Unit.Hertz };
                AddDataEntry(BinaryDataEntry);
            }
        }

        private void CreateApplicationConfigurationDataEntry()
        {
            if (ConfigurationsDataEntry == null)
            {
                ConfigurationsDataEntry = new BlobDataEntry { Name = Resources.NanoJModuleEntry_AddDataEntry_Application_configuration, Value = null, Unit = Unit.Hertz };
                AddDataEntry(ConfigurationsDataEntry);
            }
        }
        #endregion

    }
}
