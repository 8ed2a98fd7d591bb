/*
 * Provides the shared base for project tree nodes. It holds the model data structure that a node
 * wraps, obtains the application services from its own ViewModelLocator, and keeps the caption,
 * the selection, the property list shown in dialogs and the child node collection. The constructor
 * subscribes to the child collection, the UI control service, the data structure, the
 * communication service and the project service; Detach removes those handlers. When entry nodes
 * in a properties group are added, removed or moved, the change is mirrored into the group model
 * and the project is marked as changed. Derived nodes react to service changes through two virtual
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Models;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Enums;
using TelleVel.Models.Helpers;
using TelleVel.Tree.Interfaces;
using TelleVel.ViewModels.Base;
using TelleVel.ViewModels.Dialogs;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.ProjectComponents;

namespace TelleVel.ViewModels.ProjectTree.Interfaces
{
    public abstract class ProjectTreeItemBaseViewModel : BaseErrorWarningReporterViewModel
    {
        #region Local Attributes

        /// <summary>
        /// Own instance of ViewModelLocator
        /// </summary>
        protected readonly ViewModelLocator viewModelLocator;

        /// <summary>
        /// Local access of properties of a module entry.
        /// </summary>
        private ObservableCollection<KeyValuePair> properties;

        /// <summary>
        /// the caption of the window
        /// </summary>
        private string windowCaption;

        /// <summary>
        /// the name of the tree item
        /// </summary>
        private string projectTreeItemName;

        /// <summary>
        /// Local access of IsSelected property
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Created together with the node so the constructor can subscribe to it. The
        /// ModuleTreeItems setter moves the handler when the collection is replaced, and Detach
        /// sets this field to null.
        /// </summary>
        private ObservableCollection<ViewModelBase> moduleTreeItems = new ObservableCollection<ViewModelBase>();

        #endregion

        #region Constructor

        /// <summary>
        /// When dataStructure is null nothing is assigned or subscribed, so the services, the data
        /// structure and the parent stay null. Each node builds its own ViewModelLocator and takes
        /// the global services from it.
        /// </summary>
        protected ProjectTreeItemBaseViewModel( ZenneTraProjectDataStructure dataStructure, ViewModelBase parentViewModel = null )
        {
            if (dataStructure != null)
            {
                ParentViewModel = parentViewModel;
                this.ZenneTraProjectDataStructure = dataStructure;
                this.viewModelLocator = new ViewModelLocator();
                this.ProjectService = this.viewModelLocator.GlobalProjectService;
                this.CommService = this.viewModelLocator.GlobalCommService;
                this.UIControlService = this.viewModelLocator.UIControlService;
                this.ModelessDialogService = this.viewModelLocator.ModelessDialogService;
                this.UserLevelService = this.viewModelLocator.GlobalUserLevelService;
                this.DialogService = this.viewModelLocator.GlobalDialogService;
                this.DialogMessage = this.viewModelLocator.GlobalDialogMessage;
                this.ProjectCommService = viewModelLocator.ZenneTraService;
                ModuleTreeItems.CollectionChanged += ModuleTreeItemsCollectionChanged;
                UIControlService.PropertyChanged += OnUiControlServicePropertyChanged;
                ZenneTraProjectDataStructure.PropertyChanged += OnZenneTraProjectDataStructureChanged;
                this.ProjectCommService.PropertyChanged += ProjectCommServicePropertyChanged;
                this.ProjectService.PropertyChanged += OnProjectServicePropertyChanged;
            }

        }

        /// <summary>
        /// Removes every handler the constructor added, then drops the child collection. After
        /// this, ModuleTreeItems returns null, so derived classes must detach their children before
        /// calling this method.
        /// </summary>
        public override void Detach()
        {
            ModuleTreeItems.CollectionChanged -= ModuleTreeItemsCollectionChanged;
            UIControlService.PropertyChanged -= OnUiControlServicePropertyChanged;
            ZenneTraProjectDataStructure.PropertyChanged -= OnZenneTraProjectDataStructureChanged;
            this.ProjectCommService.PropertyChanged -= ProjectCommServicePropertyChanged;
            this.ProjectService.PropertyChanged -= OnProjectServicePropertyChanged;
            moduleTreeItems = null;
            base.Detach();
        }

        #endregion

        #region Properties

        public virtual string ProjectTreeItemName
        {
            get => projectTreeItemName;
            // Setting the name also copies the stored text into WindowCaption, so a derived getter
            // that decorates the name leaves the caption unchanged.
            set
            {
                this.projectTreeItemName = value;
                WindowCaption = this.projectTreeItemName;
                RaisePropertyChanged(nameof(this.ProjectTreeItemName));
            }
        }

        public ObservableCollection<ViewModelBase> ModuleTreeItems
        {
            get => moduleTreeItems;
            // Moves the collection-changed handler from the old collection to the new one, so only
            // the current collection mirrors changes into the model. Null is allowed on either
            // side.
            set
            {
                if (moduleTreeItems is not null)
                {
                    moduleTreeItems.CollectionChanged -= ModuleTreeItemsCollectionChanged;
                }

                moduleTreeItems = value;
                if (moduleTreeItems is not null)
                {
                    moduleTreeItems.CollectionChanged += ModuleTreeItemsCollectionChanged;
                }
                RaisePropertyChanged(nameof(this.ModuleTreeItems));
            }
        }

        public string WindowCaption
        {
            get => windowCaption;
            set
            {
                windowCaption = value;
                RaisePropertyChanged(nameof(this.WindowCaption));
            }
        }


        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                RaisePropertyChanged(nameof(this.IsSelected));
            }
        }

        /// <summary>
        /// Drag and drop is off in commissioning mode. OnUiControlServicePropertyChanged raises
        /// this property when that mode changes.
        /// </summary>
        public bool IsEnabledDragAndDrop => !UIControlService.IsCommisioningMode;

        public IDialogMessage DialogMessage { get; set; }

        /// <summary>
        /// Properties of a module entry. 
        /// </summary>
        public ObservableCollection<KeyValuePair> Properties
        {
            get => properties;
            set
            {
                properties = value;
                RaisePropertyChanged(nameof(this.Properties));
            }
        }

        /// <summary>
        /// Error and warning state come straight from the data structure.
        /// OnZenneTraProjectDataStructureChanged forwards its change notifications together with the
        /// tooltip texts.
        /// </summary>
        public override bool HasWarnings => ZenneTraProjectDataStructure.HasWarnings;

        public override bool HasErrors => ZenneTraProjectDataStructure.HasErrors;


        public ViewModelBase ParentViewModel { get; set; }

        public IProjectService ProjectService { get; set; }

        public IZenneTraService ProjectCommService { get; set; }

        protected ICommService CommService { get; set; }

        protected UIControlService UIControlService { get; }

        protected IModelessDialogService ModelessDialogService { get; set; }

        protected IUserLevelService UserLevelService { get; set; }

        /// <summary>
        /// Gets the underlying, managed data structure
        /// </summary>
        protected ZenneTraProjectDataStructure ZenneTraProjectDataStructure { get; }

        protected IDialogService DialogService { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Empty hooks, wired to the communication and project services in the constructor; derived
        /// nodes override them to react.
        /// </summary>
        protected virtual void ProjectCommServicePropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected virtual void OnProjectServicePropertyChanged(object sender, PropertyChangedEventArgs e) { }

        /// <summary>
        /// The base reporter gets its error and warning lists from the data structure's own
        /// collection methods.
        /// </summary>
        protected override IEnumerable<ZenneTraErrorType> GetProjectTreeErrors() => this.ZenneTraProjectDataStructure.CollectTreeErrors();

        protected override IEnumerable<ZenneTraWarningType> GetProjectTreeWarnings() => this.ZenneTraProjectDataStructure.CollectTreeWarnings();

        #endregion

        #region NotifyCollectionChangedEventHandler

        /// <summary>
        /// Mirrors changes into the model only when this node is a PropertiesGroupTreeViewModel and
        /// the item is a ModuleEntryTreeViewModel. Other node and item types, and Replace or Reset
        /// actions, change nothing here.
        /// </summary>
        private void ModuleTreeItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems is not null)
                {
                    foreach (var item in e.NewItems)
                    {
                        if (item is ModuleEntryTreeViewModel moduleEntryTreeViewModel)
                        {
                            if (this is PropertiesGroupTreeViewModel propertiesGroupTreeViewModel)
                            {
                                // An entry the group already contains, found by its ID, is left
                                // alone and does not mark the project as changed, so adding a node
                                // for an entry the group already holds does not insert it a second
                                // time.
                                if (propertiesGroupTreeViewModel.PropertiesGroup.GetByID(moduleEntryTreeViewModel.ModuleEntry.ID) == null)
                                {
                                    // A non-empty group gets the entry at the node's new index,
                                    // keeping the model order equal to the tree order; an empty
                                    // group simply appends it. The entry's parent is then set to
                                    // this group node.
                                    if (propertiesGroupTreeViewModel.PropertiesGroup.ModuleEntries.Count > 0)
                                    {
                                        propertiesGroupTreeViewModel.PropertiesGroup.InsertModuleEntry(moduleEntryTreeViewModel.ModuleEntry, e.NewStartingIndex);
                                    }
                                    else
                                    {
                                        propertiesGroupTreeViewModel.PropertiesGroup.AddModuleEntry(moduleEntryTreeViewModel.ModuleEntry);
                                    }

                                    moduleEntryTreeViewModel.ParentViewModel = propertiesGroupTreeViewModel;

                                    ProjectService.HasChanged = true;
                                }
                            }
                        }

                    }
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems is not null)
                {
                    foreach (var item in e.OldItems)
                    {
                        if (item is ModuleEntryTreeViewModel moduleEntryTreeViewModel)
                        {
                            if (this is PropertiesGroupTreeViewModel propertiesGroupTreeViewModel)
                            {
                                // The removed entry is taken out of the group model by node
                                // reference. The cast requires the ModuleEntry to be an
                                // INode<Item>.
                                propertiesGroupTreeViewModel.PropertiesGroup.RemoveNode((INode<Item>)moduleEntryTreeViewModel.ModuleEntry);
                                ProjectService.HasChanged = true;
                            }
                        }
                    }
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                if (e.NewItems is not null)
                {
                    foreach (var item in e.NewItems)
                    {
                        if (item is ModuleEntryTreeViewModel moduleEntryTreeViewModel)
                        {
                            if (this is PropertiesGroupTreeViewModel propertiesGroupTreeViewModel)
                            {
                                // After the entry is moved from the old index to the new one,
                                // every entry is renumbered in list order. The lambda increments
                                // index for each entry, so three entries get PositionNo 0, 1 and 2
                                // whatever their old numbers were.
                                int index = 0;
                                propertiesGroupTreeViewModel.PropertiesGroup.MoveItem(e.OldStartingIndex, e.NewStartingIndex);
                                propertiesGroupTreeViewModel.PropertiesGroup.ModuleEntries.ToList().ForEach(x => x.PositionNo = 0);
                                propertiesGroupTreeViewModel.PropertiesGroup.ModuleEntries.ToList().ForEach(x => x.PositionNo = index++);
                                ProjectService.HasChanged = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes IsEnabledDragAndDrop when commissioning mode switches.
        /// </summary>
        private void OnUiControlServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UIControlService.IsCommisioningMode))
                this.RaisePropertyChanged(nameof(this.IsEnabledDragAndDrop));
        }

        /// <summary>
        /// Forwards the data structure's HasWarnings and HasErrors changes, together with the
        /// matching tooltip texts, so the node's indicators follow the model.
        /// </summary>
        private void OnZenneTraProjectDataStructureChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ZenneTraProjectDataStructure.HasWarnings))
            {
                base.RaisePropertyChanged(nameof(this.HasWarnings));
                base.RaisePropertyChanged(nameof(this.WarningToolTipMessage));
            }

            if (e.PropertyName == nameof(ZenneTraProjectDataStructure.HasErrors))
            {
                base.RaisePropertyChanged(nameof(this.HasErrors));
                base.RaisePropertyChanged(nameof(this.ErrorToolTipMessage));
            }
        }
        #endregion
    }
}
