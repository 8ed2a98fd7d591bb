/*
 * Builds and keeps a tree of view models for the project held by the project service, and acts as
 * the drag-and-drop target for reordering systems, module groups and modules within it. When the
 * service reports a new Project, the old roots are detached and a new single root is built, opened
 * and selected. DragOver and Drop first check that the project is not online and that the target
 * collection can take the dragged item. Drop then changes the model through the project service,
 * and BaseDrop moves the view model between the bound collections. Selecting a node sets the
 * service's current system, group or module and sends messenger tokens that decide which tabs
 * other view models show and select.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace TelleVel.ViewModels
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;
    using GongSolutions.Wpf.DragDrop;
    using GongSolutions.Wpf.DragDrop.Utilities;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using LanbeniaCodeEditor.ViewModel;
    using lanbenia.pnds.model.enums;
    using TelleVel.Enums;
    using TelleVel.Common;
    using TelleVel.Models.DataStructures;
    using TelleVel.ViewModels.ProjectTree;
    using TelleVel.ViewModels.ProjectTree.Interfaces;
    using TelleVel.ViewModels.Widgets.Interfaces;
    using Data;
    /// <summary>
    /// Implements IDropTarget, so the drag-and-drop handler on the tree calls DragOver while an
    /// item is dragged and Drop when it is released; DragEnter and DragLeave do nothing.
    /// </summary>
    public class ProjectTreeViewModel : ViewModelBase, IDropTarget
    {
        #region Fields

        /// <summary>
        /// Backs IsProjectTreeEnabled. It is true after construction and is changed later only by a
        /// SetProjectTreeEditability message.
        /// </summary>
        private bool isProjectTreeEnabled;
        /// <summary>
        /// Filled once in the constructor from a ViewModelLocator created just for that read.
        /// </summary>
        private readonly CodeEditorViewModel codeEditorViewModel;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Hooks both services' PropertyChanged events and three messenger registrations. The tree
        /// keeps its initial empty collection until the service raises a change of Project, so a
        /// project loaded before construction shows no tree until Project changes again.
        /// </summary>
        public ProjectTreeViewModel(IProjectService projectService, UIControlService uiControlService)
        {
            var viewModelLocator = new ViewModelLocator();
            this.codeEditorViewModel = viewModelLocator.CodeEditorViewModel;

            this.ProjectService = projectService;
            this.UIControlService = uiControlService;
            // The tree is built only in this handler, never directly in the constructor.
            this.ProjectService.PropertyChanged += ProjectServicePropertyChanged;
            this.UIControlService.PropertyChanged += OnUiControlServicePropertyChanged;

            // Get notification whenever a message is sent from the system model treeview
            this.MessengerInstance.Register<NotificationMessageAction<ModuleTreeViewModel>>(this, this.AccessModuleTreeViewModel);
            // Every NotificationMessage<bool> reaches SetProjectTreeEditability, which acts only
            // on the SetProjectTreeEditability notification text.
            this.MessengerInstance.Register<NotificationMessage<bool>>(this, this.SetProjectTreeEditability);
            // Token registration: only bool messages sent with the TabNanoJIsVisible token update
            // the property, and that includes the message ShowNanoJ sends from this same instance.
            this.MessengerInstance.Register<bool>(this,"TabNanoJIsVisible", value => TabNanoJIsVisible = value);

            IsProjectTreeEnabled = true;
            // Expert users start with the tab hidden, and every other user level starts with it
            // shown.
            this.TabNanoJIsVisible = uiControlService.CurrentUserLevel == UserRoles.Expert ? false : true;
        }

        /// <summary>
        /// Rebuilds the tree only when the changed property is Project; the service's other
        /// property changes are ignored here.
        /// </summary>
        private void ProjectServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProjectService.Project))
            {
                // Old roots that implement IDetachable are detached before their references are
                // dropped. ToList is needed because ForEach is a List<T> method.
                this.ProjectTree?
                    .OfType<IDetachable>()
                    .ToList()
                    .ForEach(vm => vm.Detach());
                // Selection state is cleared before the null check. Closing the project therefore
                // leaves ProjectTree null, no selected module view model and no property groups.
                this.ProjectTree = null;
                this.CurrentSelecteModuleTreeView = null;
                this.SelectedPropertiesGroup = null;

                if (ProjectService.Project == null) return;

                // The root is built in a local collection and assigned in one step, so bindings
                // see a single ProjectTree change with the root already opened and selected.
                ObservableCollection<ProjectsTreeViewModel> tempProject = new ObservableCollection<ProjectsTreeViewModel>();
                ProjectsTreeViewModel controlSetTreeViewModel = new ProjectsTreeViewModel(ProjectService.Project);
                controlSetTreeViewModel.OpenAndSelectFirstChild();
                controlSetTreeViewModel.IsSelected = true;
                tempProject.Add(controlSetTreeViewModel);
                this.ProjectTree = tempProject;
                // Sends the project-level tab messages and reloads the root's properties straight
                // away. Unlike a click on the root through ShowGroupsTab, this does not change
                // SelectedNode.
                ProjectSelection(controlSetTreeViewModel);
            }
        }

        #endregion Constructors

        #region Properties

        private IProjectService ProjectService { get; }

        /// <summary>
        /// The module node chosen last by ModuleSelection. AccessModuleTreeViewModel hands it out,
        /// and it is null until a module is selected after a project change.
        /// </summary>
        private ModuleTreeViewModel CurrentSelecteModuleTreeView { get; set; }

        private ObservableCollection<PropertiesGroupTreeViewModel> selectedPropertiesGroup =
            new ObservableCollection<PropertiesGroupTreeViewModel>();
        /// <summary>
        /// Property-group children of the last selected module. It is replaced on each module
        /// selection, set to null on a project change, and passed out by NotifyControlsGroupInfo.
        /// </summary>
        private ObservableCollection<PropertiesGroupTreeViewModel> SelectedPropertiesGroup
        {
            get => selectedPropertiesGroup;
            set
            {
                selectedPropertiesGroup = value;
                RaisePropertyChanged(nameof(SelectedPropertiesGroup));
            }
        }

        /// <summary>
        /// Bound to the tree's selection-changed event. A new RelayCommand is created each time the
        /// property is read.
        /// </summary>
        public RelayCommand<RoutedPropertyChangedEventArgs<object>> ShowGroupsCommand =>
            new RelayCommand<RoutedPropertyChangedEventArgs<object>>(this.ShowGroupsTab);

        private ObservableCollection<ProjectsTreeViewModel> projectTree =
            new ObservableCollection<ProjectsTreeViewModel>();
        /// <summary>
        /// Holds at most one item, the project root node. It is null after the project is set to
        /// none.
        /// </summary>
        public ObservableCollection<ProjectsTreeViewModel> ProjectTree
        {
            get => projectTree;
            private set
            {
                projectTree = value;
                RaisePropertyChanged(nameof(ProjectTree));
            }
        }

        public bool IsProjectTreeEnabled
        {
            get => isProjectTreeEnabled;
            set
            {
                isProjectTreeEnabled = value;
                RaisePropertyChanged(nameof(IsProjectTreeEnabled));
            }
        }

        protected UIControlService UIControlService { get; set; }
        /// <summary>
        /// Drag and drop is off while the UI control service is in commissioning mode.
        /// OnUiControlServicePropertyChanged raises a change for this property so bindings read it
        /// again.
        /// </summary>
        public bool IsEnabledDragAndDrop => !UIControlService.IsCommisioningMode;

        #endregion Properties

        #region Methodes

        /// <summary>
        /// Turns the dragged data into a sequence, so single-item and multi-item drags go through
        /// the same loops. A string is treated as one item even though it is an IEnumerable of
        /// char. Example: a ModuleTreeViewModel becomes a sequence of one, and a list of two view
        /// models is returned as it is.
        /// </summary>
        public static IEnumerable ExtractData(object data)
        {
            if ((data is IEnumerable) && (!(data is string)))
            {
                return (IEnumerable)data;
            }

            return Enumerable.Repeat(data, 1);
        }

        /// <summary>
        /// Ask this drop target if it is valid for dropping the source objects contained in the specified
        /// <paramref
        ///     name="dropInfo" />.
        /// </summary>
        /// <param name="dropInfo">
        /// The <see cref="T:GongSolutions.Wpf.DragDrop.IDropInfo" /> describing the
        /// objects being dragged and the drop target view model.
        /// </param>
        /// <returns>
        /// True if any of the objects being dragged can be dropped in the target collection; otherwise
        /// false.
        /// </returns>
        public static bool CanAcceptData(IDropInfo dropInfo)
        {
            if ((dropInfo is null) || (dropInfo.DragInfo is null))
            {
                return false;
            }

            // Items dragged from a different drag-and-drop context than the target are refused.
            if (!dropInfo.IsSameDragDropContextAsSource)
            {
                return false;
            }

            // Dropping an item onto its own container is refused.
            if (dropInfo.VisualTargetItem == dropInfo.DragInfo.VisualSourceItem)
            {
                return false;
            }

            // Within the same collection, a reorder is allowed whenever that collection can be
            // reached as an IList. This skips the type and parent checks below.
            if (dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection)
            {
                var collection = dropInfo.TargetCollection
                        .TryGetList();

                return (null != collection);
            }

            // A drag from an ItemCollection into a different collection is refused.
            if (dropInfo.DragInfo.SourceCollection is ItemCollection)
            {
                return false;
            }

            if (null == dropInfo.TargetCollection)
            {
                return false;
            }

            // A target list that holds systems cannot take modules or module groups, so these can
            // never be moved up to the project level.
            if (dropInfo.TargetCollection.OfType<ModuleSystemTreeViewModel>().Any() && (dropInfo.DragInfo.Data is ModuleTreeViewModel || dropInfo.DragInfo.Data is ModulesGroupTreeViewModel))
            {
                return false;
            }

            // The element type of the target collection must accept the dragged data. Even then,
            // the drop is refused when IsChildOf reports a child relation, and that holds for
            // every pair except the parent-child pairs listed in IsChildOf.
            if (TestCompatibleTypes(dropInfo.TargetCollection, dropInfo.Data))
            {
                return !IsChildOf(dropInfo.VisualTargetItem, dropInfo.DragInfo.VisualSourceItem);
            }

            return false;
        }

        /// <summary>
        /// Determines whether the data of the specified drop information should be copied.
        /// </summary>
        /// <param name="dropInfo">The drop information.</param>
        /// <returns>True if the data should be copied; otherwise false.</returns>
        public static bool ShouldCopyData(IDropInfo dropInfo)
        {
            if ((dropInfo is null) || (dropInfo.DragInfo is null))
            {
                return false;
            }

            // Copy is requested when a copy key state is set and is among the current key states,
            // or whenever the copy key state includes the left mouse button.
            var copyKeyState = dropInfo.DragInfo.DragDropCopyKeyState;
            var copyData = ((copyKeyState != default(DragDropKeyStates)) && dropInfo.KeyStates.HasFlag(copyKeyState))
                           || copyKeyState.HasFlag(DragDropKeyStates.LeftMouseButton);

            // Copying is also ruled out when the source item is itself a headered control or a
            // ListBoxItem.
            copyData = copyData
                       && !(dropInfo.DragInfo.SourceItem is HeaderedContentControl)
                       && !(dropInfo.DragInfo.SourceItem is HeaderedItemsControl)
                       && !(dropInfo.DragInfo.SourceItem is ListBoxItem);

            return copyData;
        }

        /// <summary>
        /// Select the items in the specified <paramref name="items" /> collection using
        /// the <see cref="T:System.Windows.Controls.ItemContainerGenerator" /> for the target
        /// <see cref="T:System.Windows.Controls.ItemsControl" /> if it is possible to determine a
        /// better container for selection than the target itself.
        /// </summary>
        /// <param name="dropInfo">The <see cref="T:GongSolutions.Wpf.DragDrop.IDropInfo" /> describing the drop.</param>
        /// <param name="items">The items to select.</param>
        /// <param name="applyTemplate">
        /// True if the container of each item should have its template
        /// applied.
        /// </param>
        /// <param name="focusVisualTarget">
        /// True if the visual target of the drop operation should be
        /// focused.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// Thrown when <paramref name="dropInfo" /> is null, or
        /// <paramref name="items" /> is null.
        /// </exception>
        public static void SelectDroppedItems(IDropInfo dropInfo, IEnumerable items, bool applyTemplate = true, bool focusVisualTarget = true)
        {
            if (dropInfo == null)
            {
                throw new ArgumentNullException("dropInfo");
            }

            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // Only an ItemsControl target gets any selection; for any other visual target the
            // method returns without a change.
            var itemsControl = dropInfo.VisualTarget as ItemsControl;

            if (itemsControl != null)
            {
                var containerItem = dropInfo.VisualTargetItem as TreeViewItem;

                // An expanded TreeViewItem with a header and children counts as the container that
                // received the items. Otherwise the ItemsControl that owns the target item is
                // used, or the whole control when there is no target item.
                var target = (containerItem != null) && containerItem.HasHeader && containerItem.HasItems && containerItem.IsExpanded
                    ? containerItem
                    : dropInfo.VisualTargetItem != null
                        ? ItemsControl.ItemsControlFromItemContainer(dropInfo.VisualTargetItem)
                        : itemsControl;

                // Falls back to the control itself when no owner is found for the target
                // container.
                target = target ?? itemsControl;

                // The existing selection is cleared first, so only the dropped items end up
                // selected.
                target.ClearSelectedItems();

                foreach (var item in items)
                {
                    if (applyTemplate)
                    {
                        // The template is applied to the item's container before selection, so the
                        // container is built when SetItemSelected reaches it.
                        var element = target.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;

                        if (element != null)
                        {
                            element.ApplyTemplate();
                        }
                    }

                    target.SetItemSelected(item, true);
                }

                if (focusVisualTarget)
                {
                    // Focus goes to the outer ItemsControl, not to the nested target that received
                    // the selection.
                    itemsControl.Focus();
                }
            }
        }

        /// <summary>
        /// Answers a request for the current module's property groups by running the sender's
        /// callback with SelectedPropertiesGroup. Other notifications of this message type are
        /// ignored. It is registered only inside ModuleSelection, so it answers only after a module
        /// has been selected.
        /// </summary>
        public void NotifyControlsGroupInfo(NotificationMessageAction<ObservableCollection<PropertiesGroupTreeViewModel>> notificationMessageAction)
        {
            if (notificationMessageAction.Notification == "ControlsGroupInfoMessage")
            {
                notificationMessageAction.Execute(SelectedPropertiesGroup);
            }
        }

        /// <summary>
        /// Ask this drop target if it is valid for dropping the objects being dragged indicated by the
        /// specified <paramref name="dropInfo" />.
        /// </summary>
        /// <param name="dropInfo">The <see cref="T:GongSolutions.Wpf.DragDrop.IDropInfo" /> instance describing the drag operation.</param>
        public void DragOver(IDropInfo dropInfo)
        {
            var sourceItem = dropInfo.Data;
            var targetItem = dropInfo.TargetItem;

            // Both checks must pass. The project must not be online, and CanAcceptData must allow
            // the target; otherwise the drag shows no effect and Drop is not offered.
            if (!CanDragItem() || !CanAcceptData(dropInfo))
            {
                dropInfo.Effects = DragDropEffects.None;
            }
            else
            {
                // Only Move is ever offered. A drop into a parent node highlights that node, and a
                // drop next to a sibling shows an insert line. Example: a module over a group
                // highlights the group, while a module over another module shows the insert line.
                // Pairs not listed keep the adorner the drop info already has.
                dropInfo.Effects = DragDropEffects.Move;
                if (sourceItem is ModuleSystemTreeViewModel)
                {
                    // A system over the project root highlights the root, and a system over
                    // another system shows an insert line.
                    if (targetItem is ProjectsTreeViewModel)
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                    }
                    else if (targetItem is ModuleSystemTreeViewModel)
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                    }
                }
                else if (sourceItem is ModulesGroupTreeViewModel)
                {
                    // A group over another group or over a module shows an insert line, and a
                    // group over a system highlights the system.
                    if (targetItem is ModulesGroupTreeViewModel)
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                    }
                    else if (targetItem is ModuleSystemTreeViewModel)
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                    }
                    else if (targetItem is ModuleTreeViewModel)
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                    }
                }
                else if (sourceItem is ModuleTreeViewModel)
                {
                    if (targetItem is ModuleTreeViewModel)
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                    }
                    else if (targetItem is ModulesGroupTreeViewModel)
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                    }
                    else if (targetItem is ModuleSystemTreeViewModel)
                    {
                        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                    }
                }
            }
        }

        /// <summary>
        /// Notification that the drop described by <paramref name="dropInfo" /> has been accepted by
        /// this target. Implementations should perform any appropriate data operations on the
        /// contained objects.
        /// </summary>
        /// <param name="dropInfo">IDropInfo instance describing the drop.</param>
        public void Drop(IDropInfo dropInfo)
        {
            var sourceItem = dropInfo.Data;
            var targetItem = dropInfo.TargetItem;
            // InsertIndex is the position in the target collection worked out by the drag-drop
            // library.
            int index = dropInfo.InsertIndex;
            var didHandle = false;

            // A drop onto empty space, with no target item, or a drop while the project is online
            // changes nothing.
            if (sourceItem == null || targetItem == null || !CanDropItem()) return;
            // Within one collection the index still counts the dragged item when that sits above
            // the drop point. The service insert methods run after the item's removal, so it is
            // lowered by one there, as BaseDrop does for the tree.
            if (dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection
                && dropInfo.DragInfo.SourceCollection.TryGetList()?.IndexOf(sourceItem) is int sourceIndex && sourceIndex >= 0 && sourceIndex < index) --index;

            // Each branch first changes the model through the project service by removing and then
            // adding or inserting, and sets didHandle. Only handled drops are then copied into the
            // view-model collections by BaseDrop.
            if (sourceItem is ModuleSystemTreeViewModel system)
            {
                // A system dropped onto the project root node is left where it is.
                if (targetItem is ProjectsTreeViewModel)
                {
                    didHandle = false;
                }
                else if (targetItem is ModuleSystemTreeViewModel)
                {
                    // The system is taken out of the project and put back at the drop index, which
                    // reorders it among the other systems.
                    ProjectService.RemoveSystem(system.ModuleSystem);
                    ProjectService.InsertSystem(index, system.ModuleSystem);
                    didHandle = true;
                }
            }

            if (sourceItem is ModulesGroupTreeViewModel modulesGroup)
            {
                if (targetItem is ModuleSystemTreeViewModel systemTargetItem)
                {
                    // A group dropped into the system that already holds it is in the same
                    // collection as the target, so nothing moves.
                    if (dropInfo.DragInfo.SourceCollection != dropInfo.TargetCollection)
                    {
                        // The ZenneTraSystem must be saved before the ViewModel is moved from the source collection
                        var parentSystem = systemTargetItem.ModuleSystem;
                        // It's necessary to set the ParentViewModel as well
                        modulesGroup.ParentViewModel = systemTargetItem;
                        // ParentViewModel is pointed at the new system before the service calls,
                        // so the view model's parent matches its new place once BaseDrop moves it.
                        ProjectService.RemoveModulesGroup(modulesGroup.ModGroup);
                        // Unlike the sibling-drop branches, no index is passed here; the group is
                        // added through the service's add method for that system.
                        ProjectService.AddModulesGroup(parentSystem, modulesGroup.ModGroup);
                        didHandle = true;
                    }
                    else
                    {
                        didHandle = false;
                    }
                }
                else if (targetItem is ModulesGroupTreeViewModel modulesTargetItem)
                {
                    // The ZenneTraSystem must be saved before the ViewModel is moved from the source collection
                    var parentSytem = modulesTargetItem.ModGroup.GetZenneTraSystem();
                    // The group joins the target group's system at the drop index. The system is
                    // read from the target group, so this also works when the group moves to
                    // another system.
                    ProjectService.RemoveModulesGroup(modulesGroup.ModGroup);
                    ProjectService.InsertModulesGroup(index, parentSytem, modulesGroup.ModGroup);
                    didHandle = true;
                }
                else if (targetItem is ModuleTreeViewModel modTargetItem)
                {
                    // The ZenneTraSystem must be saved before the ViewModel is moved from the source collection
                    var parentSytem = modTargetItem.Module.GetZenneTraSystem();
                    // A group dropped next to a module goes into that module's system at the drop
                    // index, even when the module itself sits inside a group.
                    ProjectService.RemoveModulesGroup(modulesGroup.ModGroup);
                    ProjectService.InsertModulesGroup(index, parentSytem, modulesGroup.ModGroup);
                    didHandle = true;
                }
            }

            if (sourceItem is ModuleTreeViewModel module)
            {
                if (targetItem is ModuleSystemTreeViewModel targSystemItem)
                {
                    // A module dropped into the system that already holds it is in the same
                    // collection as the target, so nothing moves.
                    if (dropInfo.DragInfo.SourceCollection != dropInfo.TargetCollection)
                    {
                        // The ZenneTraSystem must be saved before the ViewModel is moved from the source collection
                        var parentSystem = targSystemItem.ModuleSystem;
                        // It's necessary to set the ParentViewModel as well
                        module.ParentViewModel = targSystemItem;

                        // As for groups, the parent view model is set before the model is moved,
                        // and the module is added without an index.
                        ProjectService.RemoveModule(module.Module);
                        ProjectService.AddModules(parentSystem, module.Module);
                        didHandle = true;
                    }
                    else
                    {
                        didHandle = false;
                    }
                }
                else if (targetItem is ModuleTreeViewModel targModItem)
                {
                    // The module is removed first and then inserted next to the target module, in
                    // the same container as that module.
                    ProjectService.RemoveModule(module.Module);

                    // The target module's parent view model decides the container: a system parent
                    // means an insert into that system, and a group parent means an insert into
                    // that group.
                    if (targModItem.ParentViewModel is ModuleSystemTreeViewModel)
                    {
                        var parentSystem = targModItem.Module.GetZenneTraSystem();
                        ProjectService.InsertModule(index, parentSystem, module.Module);
                    }
                    else if (targModItem.ParentViewModel is ModulesGroupTreeViewModel)
                    {
                        var parentGroup = targModItem.Module.GetZenneTraModulesGroup();
                        ProjectService.InsertModule(index, parentGroup, module.Module);
                    }

                    didHandle = true;
                }
                else if (targetItem is ModulesGroupTreeViewModel targGroups)
                {
                    // BeforeTargetItem alone means the insert line sits above the group, so the
                    // module becomes a sibling of the group in its system. Any other position,
                    // including a drop on the centre of the group, puts the module into the group.
                    if (dropInfo.InsertPosition == RelativeInsertPosition.BeforeTargetItem)
                    {
                        // Here a group's parent view model must be a system node; if it is not,
                        // systemParent is null and the next line throws.
                        var systemParent = targGroups.ParentViewModel as ModuleSystemTreeViewModel;
                        var parentSystem = systemParent.ModuleSystem;
                        module.ParentViewModel = systemParent;

                        ProjectService.RemoveModule(module.Module);
                        ProjectService.InsertModule(index, parentSystem, module.Module);
                    }
                    else
                    {
                        var parentGroup = targGroups.ModGroup;
                        module.ParentViewModel = targGroups;

                        ProjectService.RemoveModule(module.Module);
                        ProjectService.InsertModule(index, parentGroup, module.Module);
                    }

                    didHandle = true;
                }
            }

            // BaseDrop then moves the view model itself between the bound collections, so the tree
            // shows the same order as the model.
            if (didHandle)
            {
                this.BaseDrop(dropInfo);
            }
        }

        /// <summary>
        /// Execute the default drop handler for the specified <paramref name="dropInfo" />.
        /// </summary>
        public void BaseDrop(IDropInfo dropInfo)
        {
            if ((dropInfo is null) || (dropInfo.DragInfo is null))
            {
                return;
            }

            // Take a copy of insert index before we read from drag info (might be reset)
            var insertIndex = dropInfo.UnfilteredInsertIndex;

            // If we're dropping onto an ItemsControl, work out whether we need to alter the insert index.
            var itemsControl = dropInfo.VisualTarget as ItemsControl;

            if (itemsControl != null)
            {
                // An editable collection view can show a new-item placeholder that takes one slot
                // at the start or the end.
                var editableItems = itemsControl.Items as System.ComponentModel.IEditableCollectionView;

                if (editableItems != null)
                {
                    var newItemPlaceholderPosition = editableItems.NewItemPlaceholderPosition;

                    // The insert index is moved off the placeholder's slot: past it when the
                    // placeholder is at the start, and before it when the placeholder is at the
                    // end. Example: with the placeholder at the beginning, index 0 becomes 1.
                    if ((newItemPlaceholderPosition == System.ComponentModel.NewItemPlaceholderPosition.AtBeginning) && (insertIndex == 0))
                    {
                        ++insertIndex;
                    }
                    else if ((newItemPlaceholderPosition == System.ComponentModel.NewItemPlaceholderPosition.AtEnd) && (insertIndex == itemsControl.Items.Count))
                    {
                        --insertIndex;
                    }
                }
            }

            // Perform the drop
            var destinationList = dropInfo.TargetCollection.TryGetList();
            // The dragged data is flattened to a list, so a single-item drag goes through the same
            // remove and insert loops.
            var data = ExtractData(dropInfo.Data).OfType<object>().ToList();
            var copyData = ShouldCopyData(dropInfo);

            if (!copyData)
            {
                // If The CopyData flag has not been set, remove data from source

                var sourceList = dropInfo.DragInfo.SourceCollection.TryGetList();

                if (sourceList != null)
                {
                    foreach (var o in data)
                    {
                        // Only items actually found in the source list are removed; items missing
                        // from it are still inserted below.
                        var index = sourceList.IndexOf(o);

                        if (index != -1)
                        {
                            sourceList.RemoveAt(index);

                            // If using data binding, the underlying collection will be removed from, changing
                            // the

                            // index we want to use for inserting the dragged data.

                            if ((destinationList != null) && object.Equals(sourceList, destinationList) && (index < insertIndex))
                            {
                                // Example: moving the item at index 1 to index 4 in the same list
                                // shifts the later items up by one, so the item is inserted at 3.
                                --insertIndex;
                            }
                        }
                    }
                }
            }

            if (destinationList != null)
            {
                var newItems = new List<object>();
                // Copy or Link effects clone items that implement ICloneable. DragOver offers only
                // Move, so in this tree the dragged view models themselves are moved.
                var copy = dropInfo.Effects.HasFlag(DragDropEffects.Copy) || dropInfo.Effects.HasFlag(DragDropEffects.Link);

                foreach (var o in data)
                {
                    var droppedItem = o;

                    if (copy)
                    {
                        if (droppedItem is ICloneable cloneable)
                        {
                            droppedItem = cloneable.Clone();
                        }
                    }

                    newItems.Add(droppedItem);
                    // insertIndex is post-incremented, so several dropped items keep their dragged
                    // order.
                    destinationList.Insert(insertIndex++, droppedItem);
                }

                // Should we select dropped items?
                var selectDataItems = (itemsControl is TabControl) || ((null != itemsControl) && GongSolutions.Wpf.DragDrop.DragDrop.GetSelectDroppedItems(itemsControl));

                if (selectDataItems)
                {
                    SelectDroppedItems(dropInfo, newItems);
                }
            }
        }

        /// <summary>
        /// Called when a Drag object first enters the control this adorner is associated with. 
        /// </summary>
        public void DragEnter(IDropInfo dropInfo)
        {
        }

        /// <summary>
        /// Called when a Drag object leave the control this adorner is associated with.
        /// Implement this method to have a hook when the drag object leaves the control.
        /// </summary>
        public void DragLeave(IDropInfo dropInfo)
        {
        }

        /// <summary>
        /// Returns true for the same element and, by default, for every other pair. Only three
        /// parent-child pairs count as not a child: system over project, group over system, and
        /// module over system or group. CanAcceptData refuses every pair that returns true.
        /// Example: a module dropped on a module in another collection returns true here and is
        /// refused.
        /// </summary>
        protected static bool IsChildOf(UIElement targetElement, UIElement sourceElement)
        {
            if (targetElement == sourceElement) return true;

            if (targetElement is TreeViewItem target && sourceElement is TreeViewItem source)
            {
                if (source.DataContext is ModuleSystemTreeViewModel)
                {
                    if (target.DataContext is ProjectsTreeViewModel)
                    {
                        return false;
                    }
                }

                if (source.DataContext is ModulesGroupTreeViewModel)
                {
                    if (target.DataContext is ModuleSystemTreeViewModel)
                    {
                        return false;
                    }
                }

                if (source.DataContext is ModuleTreeViewModel)
                {
                    if ((target.DataContext is ModuleSystemTreeViewModel) ||
                        (target.DataContext is ModulesGroupTreeViewModel))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Tests whether items from a collection can be inserted into a target collection, based
        /// on the item type.
        /// </summary>
        /// <param name="target">The target collection.</param>
        /// <param name="data">The object being dropped.</param>
        /// <returns>True if the item is compatible with the target collection; otherwise false.</returns>
        protected static bool TestCompatibleTypes(IEnumerable target, object data)
        {
            // Finds every IEnumerable<T> that the target's runtime type implements. The data is
            // accepted if any T can be assigned from the common base class of the dragged items.
            // Example: an ObservableCollection<ModuleTreeViewModel> accepts a ModuleTreeViewModel.
            var filter = new TypeFilter((t, o) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            var interfaces = target.GetType().FindInterfaces(filter, null);
            var genericArgumentType = interfaces.Select(i => i.GetGenericArguments().Single());

            if (genericArgumentType.Any())
            {
                var draggedCommonBaseType = ExtractData(data).GetCommonBaseClass();
                return genericArgumentType.Any(t => t.IsAssignableFrom(draggedCommonBaseType));
            }

            // A collection without a generic IEnumerable interface is accepted only if it is an
            // IList.
            return target is IList;
        }

        private bool CanDragItem()
        {
            // Dragging is blocked while the project is online. Project is read without a null
            // check, so a project must be loaded.
            return ProjectService.Project.State != ProjectState.SystemRunning;
        }

        private bool CanDropItem()
        {
            // Dropping uses the same online check as dragging, so DragOver and Drop agree.
            return ProjectService.Project.State != ProjectState.SystemRunning;
        }

        /// <summary>
        /// Sends the newly selected node to the selection method for its type. The type checks are
        /// separate ifs, so a node matching more than one type would run each matching method.
        /// Every selection that is not null ends by selecting the configuration tab.
        /// </summary>
        private void ShowGroupsTab(RoutedPropertyChangedEventArgs<object> args)
        {
            if (args is null || args.NewValue is null) return;

            if (args.NewValue is ProjectsTreeViewModel project)
            {
                ProjectSelection(project);
            }

            if (args.NewValue is ModuleSystemTreeViewModel systemParent)
            {
                SystemSelection(systemParent);
            }

            if (args.NewValue is ModulesGroupTreeViewModel groups)
            {
                ModulesGroupSelection(groups);
            }

            if (args.NewValue is ModuleTreeViewModel module)
            {
                ModuleSelection(module);
            }

            if (args.NewValue is ProjectTreeItemBaseViewModel item)
            {
                // Any node derived from the base item becomes SelectedNode, which also refreshes
                // the four flags for the selected node's kind.
                SelectedNode = item;
            }

            MessengerInstance.Send(true, "TabConfigurationIsSelected");
        }

        private ProjectTreeItemBaseViewModel _selectedNode = null;

        /// <summary>
        /// The setter raises a change for the four flags below as well, because each of them is
        /// worked out from this value.
        /// </summary>
        public ProjectTreeItemBaseViewModel SelectedNode
        {
            get
            {
                return _selectedNode;
            }
            set
            {
                _selectedNode = value;
                RaisePropertyChanged(nameof(SelectedNode));
                RaisePropertyChanged(nameof(IsSystemSelected));
                RaisePropertyChanged(nameof(IsProjectSelected));
                RaisePropertyChanged(nameof(IsModuleGroupSelected));
                RaisePropertyChanged(nameof(IsModuleSelected));
            }
        }

        /// <summary>
        /// These four flags tell bindings which kind of node is selected; all of them are false
        /// when nothing is selected.
        /// </summary>
        public bool IsSystemSelected
        {
            get
            {
                return SelectedNode is not null && SelectedNode is ModuleSystemTreeViewModel;
            }
        }

        public bool IsProjectSelected
        {
            get
            {
                return SelectedNode is not null && SelectedNode is ProjectsTreeViewModel;
            }
        }

        public bool IsModuleGroupSelected
        {
            get
            {
                return SelectedNode is not null && SelectedNode is ModulesGroupTreeViewModel;
            }
        }

        public bool IsModuleSelected
        {
            get
            {
                return SelectedNode is not null && SelectedNode is ModuleTreeViewModel;
            }
        }

        /// <summary>
        /// Each Send with a string token gives a tab a title or a visibility flag in every view
        /// model registered for that token, and an empty string clears a tab title. The project
        /// view shows the bus settings tab and hides attributes and system settings.
        /// </summary>
        private void ProjectSelection(ProjectsTreeViewModel project)
        {
            MessengerInstance.Send("ProjectInfo", "TabName");
            MessengerInstance.Send("ProjectAttributes", "TabAttributeName");
            MessengerInstance.Send("ProjectBusSettings", "TabBusSettingsName");
            MessengerInstance.Send(string.Empty, "TabSystemSettingsName");

            MessengerInstance.Send(false, "TabControlsVisible");
            MessengerInstance.Send(true, "TabControlsIsSelected");

            MessengerInstance.Send(false, "TabAttributesIsVisible");
            MessengerInstance.Send(true, "TabBusSettingsIsVisible");
            MessengerInstance.Send(false, "TabSystemSettingsIsVisible");

            // Properties are reloaded last, after the tab messages have gone out.
            project.ReloadProperties();
        }

        private void SystemSelection(ModuleSystemTreeViewModel system)
        {
            // CurrentSystem is written only when the selected system differs from it.
            if (ProjectService.CurrentSystem != system.ModuleSystem)
            {
                ProjectService.CurrentSystem = system.ModuleSystem;
            }

            MessengerInstance.Send("SystemInfo", "TabName");
            MessengerInstance.Send("SystemAttributes", "TabAttributeName");
            MessengerInstance.Send(string.Empty, "TabBusSettingsName");
            MessengerInstance.Send("ProjectSystemSettings", "TabSystemSettingsName");
            // The current system is also broadcast as a notification message, so listeners get the
            // system object itself.
            MessengerInstance.Send(new NotificationMessage<ZenneTraSystem>(ProjectService.CurrentSystem, "AccessCurentSystemMessage"));

            MessengerInstance.Send(false, "TabControlsVisible");
            MessengerInstance.Send(true, "TabControlsIsSelected");
            MessengerInstance.Send(false, "TabControlsVisible");

            MessengerInstance.Send(false, "TabAttributesIsVisible");
            MessengerInstance.Send(false, "TabBusSettingsIsVisible");
            // The system view shows only the system settings tab among attributes, bus settings
            // and system settings.
            MessengerInstance.Send(true, "TabSystemSettingsIsVisible");

            system.ReloadProperties();
        }

        /// <summary>
        /// Makes the group and the system that holds it current in the service, then shows the
        /// attributes tab and hides the bus and system settings tabs.
        /// </summary>
        private void ModulesGroupSelection(ModulesGroupTreeViewModel modulesGroup)
        {
            var group = modulesGroup.ModGroup;
            var system = group.GetZenneTraSystem();

            ProjectService.CurrentModuleGroup = group;
            ProjectService.CurrentSystem = system;

            MessengerInstance.Send("ModuleGroupInfo", "TabName");
            MessengerInstance.Send("ModuleGroupAttributes", "TabAttributeName");
            MessengerInstance.Send(string.Empty, "TabBusSettingsName");
            MessengerInstance.Send(string.Empty, "TabSystemSettingsName");

            MessengerInstance.Send(false, "TabControlsVisible");
            MessengerInstance.Send(true, "TabControlsIsSelected");

            MessengerInstance.Send(true, "TabAttributesIsVisible");
            MessengerInstance.Send(false, "TabBusSettingsIsVisible");
            MessengerInstance.Send(false, "TabSystemSettingsIsVisible");

            modulesGroup.ReloadProperties();
        }

        /// <summary>
        /// Copies the module's property-group children into a new collection and makes them
        /// SelectedPropertiesGroup before any message goes out. NotifyControlsGroupInfo and the
        /// RefreshGroupsWidgets listeners therefore see this module's groups.
        /// </summary>
        private void ModuleSelection(ModuleTreeViewModel module)
        {
            CurrentSelecteModuleTreeView = module;
            var mod = module.Module;
            var system = mod.GetZenneTraSystem();

            SelectedPropertiesGroup =
                new ObservableCollection<PropertiesGroupTreeViewModel>(
                    module.ModuleTreeItems
                        .OfType<PropertiesGroupTreeViewModel>()
                        .ToList());

            // The module's system is made current together with the module, so both service values
            // agree.
            ProjectService.CurrentSystem = system;
            ProjectService.CurrentModule = mod;

            MessengerInstance.Send("ModuleInfo", "TabName");
            MessengerInstance.Send("ModuleAttributes", "TabAttributeName");
            MessengerInstance.Send(string.Empty, "TabSystemSettingsName");
            MessengerInstance.Send(string.Empty, "TabBusSettingsName");

            // Only the module view makes the controls tab visible.
            MessengerInstance.Send(true, "TabControlsVisible");
            MessengerInstance.Send(true, "TabControlsIsSelected");

            MessengerInstance.Send(true, "TabAttributesIsVisible");
            MessengerInstance.Send(false, "TabBusSettingsIsVisible");
            MessengerInstance.Send(false, "TabSystemSettingsIsVisible");

            // From the first module selection on, requests for the property groups are answered by
            // NotifyControlsGroupInfo.
            MessengerInstance.Unregister<NotificationMessageAction<ObservableCollection<PropertiesGroupTreeViewModel>>>(this, this.NotifyControlsGroupInfo);
            MessengerInstance.Register<NotificationMessageAction<ObservableCollection<PropertiesGroupTreeViewModel>>>(this, this.NotifyControlsGroupInfo);
            // The message has no old value; it carries only the new module under the
            // RefreshGroupsWidgets name.
            MessengerInstance.Send(new PropertyChangedMessage<ModuleTreeViewModel>(null, module, "RefreshGroupsWidgets"));
            MessengerInstance.Send(new NotificationMessage<ZenneTraModule>(mod, "AccessCurentModuleMessage"));
            module.ReloadProperties();
        }

        /// <summary>
        /// Answers a request for the selected module by running the requester's callback, then also
        /// broadcasts the module under the TreeSelectedModule token. The value is null when no
        /// module has been selected since the last project change.
        /// </summary>
        private void AccessModuleTreeViewModel(NotificationMessageAction<ModuleTreeViewModel> message)
        {
            if (message.Notification == "AccessModuleTreeViewModel")
            {
                message.Execute(CurrentSelecteModuleTreeView);
                MessengerInstance.Send(CurrentSelecteModuleTreeView, "TreeSelectedModule");
            }
        }

        /// <summary>
        /// Only the SetProjectTreeEditability notification changes IsProjectTreeEnabled; other bool
        /// notification messages are ignored.
        /// </summary>
        private void SetProjectTreeEditability(NotificationMessage<bool> notificationMessage)
        {
            if (notificationMessage.Notification == "SetProjectTreeEditability")
            {
                IsProjectTreeEnabled = notificationMessage.Content;
            }
        }

        /// <summary>
        /// Raises a change for IsEnabledDragAndDrop, which has no backing field, whenever the
        /// service's commissioning mode changes.
        /// </summary>
        private void OnUiControlServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UIControlService.IsCommisioningMode))
            {
                RaisePropertyChanged(nameof(IsEnabledDragAndDrop));
            }
        }

        #endregion Methodes

        #region Commands

        /// <summary>
        /// Each show command makes its tab visible and then selects it through two messenger
        /// tokens. A new command object is created each time the property is read.
        /// </summary>
        public RelayCommand ShowMonitoringCommand => new RelayCommand(this.ShowMonitoring);

        private void ShowMonitoring()
        {
            this.MessengerInstance.Send(true, "TabMonitoringIsVisible");
            this.MessengerInstance.Send(true, "TabMonitoringIsSelected");
        }

        public RelayCommand ShowOdMonitorCommand => new RelayCommand(this.ShowOdMonitor);

        private void ShowOdMonitor()
        {
            this.MessengerInstance.Send(true, "TabOdMonitorIsVisible");
            this.MessengerInstance.Send(true, "TabOdMonitorIsSelected");
        }

        public RelayCommand ShowNanoJCommand => new RelayCommand(this.ShowNanoJ);

        private void ShowNanoJ()
        {
            this.MessengerInstance.Send(true, "TabNanoJIsVisible");
            this.MessengerInstance.Send(true, "TabNanoJIsSelected");
        }

        public RelayCommand ShowOscilloscopeCommand => new RelayCommand(this.ShowOscilloscope);

        private void ShowOscilloscope()
        {
            this.MessengerInstance.Send(true, "TabOscilloscopeIsVisible");
            this.MessengerInstance.Send(true, "TabOscilloscopeIsSelected");
        }

        /// <summary>
        /// Starts false, but the constructor sets it from the user level.
        /// </summary>
        private bool _tabNanoJIsVisible = false;

        public bool TabNanoJIsVisible
        {
            get
            {
                return _tabNanoJIsVisible;
            }
            set
            {
                _tabNanoJIsVisible = value;
                RaisePropertyChanged(nameof(TabNanoJIsVisible));
            }
        }
        
        #endregion Commands
    }
}
