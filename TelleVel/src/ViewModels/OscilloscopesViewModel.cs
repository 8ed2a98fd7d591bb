/*
 * Keeps one OscilloscopeSettingsViewModel per oscilloscope entry, cached by entry ID across all
 * systems, and exposes those of the project service's current system as an observable collection.
 * Subscriptions to the project service, the current project and the current system's oscilloscope
 * collection all lead to UpdateCurrentSystemOscilloscopes. That method prunes stale cache entries
 * and rebuilds the exposed collection in the model's order. Cached view models are reused when a
 * system is shown again, and they are detached before being dropped once their oscilloscope,
 * owning system or the whole project disappears. Updating and pruning run only when
 * PropertyChangedPublisher reports the main thread context.
 */
using GalaSoft.MvvmLight;
using TelleVel.Data;
using TelleVel.Models;
using TelleVel.Models.DataStructures;
using TelleVel.Models.DataStructures.Interfaces;
using TelleVel.ViewModels.ActualValues;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace TelleVel.ViewModels
{
  public class OscilloscopesViewModel : ViewModelBase
  {
    private readonly IProjectService _projectService;
    private ZenneTraProject _currentProject;
    private ZenneTraSystem _currentSystem;
    /// <summary>
    /// Cache keyed by OscilloscopeSettingsDataEntry.ID; it may hold view models of systems other
    /// than the current one.
    /// </summary>
    private readonly Dictionary<System.Guid, OscilloscopeSettingsViewModel> _oscilloscopeSettingsViewModels;
    /// <summary>
    /// Holds the same instances as the cache and is cleared and refilled on each update rather than
    /// edited in place.
    /// </summary>
    private readonly ObservableCollection<OscilloscopeSettingsViewModel> _currentSystemOscilloscopeSettingsViewModels;

    private bool _tabOscilloscopeIsSeparateWindow = true;

    /// <summary>
    /// A ViewModel for oscilloscope tab views.
    /// </summary>
    public OscilloscopesViewModel()
    {
      _oscilloscopeSettingsViewModels = new Dictionary<System.Guid, OscilloscopeSettingsViewModel>();
      _currentSystemOscilloscopeSettingsViewModels = new ObservableCollection<OscilloscopeSettingsViewModel>();

      var vml = new ViewModelLocator();
      _projectService = vml.GlobalProjectService;

      // Only a project present at construction is subscribed here; later projects are picked up
      // through the project service handler.
      _currentProject = _projectService.Project;
      if (_currentProject != null)
      {
        _currentSystem = _projectService.CurrentSystem;
        if (_currentSystem != null)
        {
          // Update oscilloscope view after collection changed subscription.
          ((INotifyCollectionChanged)_currentSystem.Oscilloscopes).CollectionChanged += OnSystemOscilloscopesCollectionChanged;
        }

        // Update oscilloscope view when the project changed.
        _currentProject.PropertyChanged += OnProjectPropertyChanged;
      }
      else
      {
        _currentSystem = null;
      }

      // Update oscilloscope view when the project has been changed.
      // Not the value of the property changed, but the project itself has changed.
      _projectService.PropertyChanged += OnProjectServicePropertyChanged;

      // Initial fill; with no system the collection stays empty.
      if (_currentSystem != null)
        UpdateCurrentSystemOscilloscopes();

    } // ctor

    /// <summary>
    /// Collection of <see cref="OscilloscopeSettingsViewModel"/> items for the oscilloscope control(s) of the <see cref="_currentSystem"/>.
    /// </summary>
    public ObservableCollection<OscilloscopeSettingsViewModel> CurrentSystemOscilloscopes
    {
      get => _currentSystemOscilloscopeSettingsViewModels;
    } // CurrentSystemOscilloscopes property

    /// <summary>
    /// Handles a replaced project or a changed Systems list. It drops the old system subscription,
    /// moves the project subscription if the instance changed, prunes view models of systems no
    /// longer in the project, then subscribes the service's current system and rebuilds.
    /// </summary>
    private void ProjectSystemsChanged()
    {
      // Do not monitor deleted system anymore.
      if (_currentSystem != null)
      {
        INotifyCollectionChanged systemOscillscopes = _currentSystem.Oscilloscopes;

        if (systemOscillscopes != null)
          systemOscillscopes.CollectionChanged -= OnSystemOscilloscopesCollectionChanged;

        _currentSystem = null;
      }

      var currentProject = _projectService.Project;
      if (currentProject != _currentProject)
      {
        if (_currentProject != null)
          _currentProject.PropertyChanged -= OnProjectPropertyChanged;

        _currentProject = currentProject;

        if (_currentProject != null)
          _currentProject.PropertyChanged += OnProjectPropertyChanged;
      }

      // Update the view: Remove deleted oscilloscopes first - there may be no active current project.
      RemoveNonExistentOscilloscopesViewModels(null);

      if (_currentProject != null)
      {
        _currentSystem = _projectService.CurrentSystem;

        // monitor changes of the new systems "Oscillscopes" collection
        if (_currentSystem != null)
          ((INotifyCollectionChanged)_currentSystem.Oscilloscopes).CollectionChanged += OnSystemOscilloscopesCollectionChanged;
      }

      // Update the view with oscilloscopes of the current system,
      // and create new oscilloscopes.
      UpdateCurrentSystemOscilloscopes();
    } // ProjectSystemsChanged()

    private void UpdateCurrentSystemOscilloscopes()
    {
      // When IsMainThreadContext() is false, the method returns without touching the collection or
      // the cache.
      if (!PropertyChangedPublisher.IsMainThreadContext())
        return;

      // Remove none existing oscilloscopes from the old system.
      if (_currentSystem != null)
      {
        // Prunes only entries owned by the current system. For example, if the system's list
        // changed from A, B to A, B's view model is detached and removed while A's is kept for
        // reuse.
        RemoveNonExistentOscilloscopesViewModels(_currentSystem);
      }

      _currentSystemOscilloscopeSettingsViewModels.Clear();
      // After the clear, a missing system or project leaves the exposed collection empty.
      if (_currentSystem == null || _currentProject == null) return;

      // Add oscilloscopes projected by the model (current system)
      // shown on the view.
      var oscilloscopes = _currentSystem.Oscilloscopes.Cast<OscilloscopeSettingsDataEntry>();
      foreach (var oscilloscopeEntry in oscilloscopes)
      {
        // Reuse keeps an oscilloscope's view model instance across rebuilds and system switches; a
        // new one is created only for an ID not yet cached.
        if (!_oscilloscopeSettingsViewModels.TryGetValue(oscilloscopeEntry.ID, out var oscilloscopeSettingsViewModel))
        {
          oscilloscopeSettingsViewModel = new OscilloscopeSettingsViewModel(oscilloscopeEntry);

          _oscilloscopeSettingsViewModels.Add(oscilloscopeEntry.ID, oscilloscopeSettingsViewModel);
        }

        // Add to system representation ...
        _currentSystemOscilloscopeSettingsViewModels.Add(oscilloscopeSettingsViewModel);
      }

      RaisePropertyChanged(nameof(CurrentSystemOscilloscopes));
    } // UpdateCurrentSystemOscilloscopes()

    /// <summary>
    /// A non-null system prunes that system's entries that are missing from its Oscilloscopes list.
    /// Null prunes entries whose owning system is no longer among the project's systems, or every
    /// entry when no project is open.
    /// </summary>
    void RemoveNonExistentOscilloscopesViewModels(IZenneTraSystem targetSystem)
    {
      if (!PropertyChangedPublisher.IsMainThreadContext())
        return;

      if (_oscilloscopeSettingsViewModels.Count < 1)
        return;

      // IDs are collected first, and the dictionary is changed only after all enumeration of it,
      // including the lazy Where query below, has finished.
      var idsToRemove = new List<System.Guid>();
      if (targetSystem != null)
      {
        var oscilloscopes = targetSystem.Oscilloscopes.Cast<OscilloscopeSettingsDataEntry>().ToList();
        var pendingForRemoval = _oscilloscopeSettingsViewModels
            .Where(viewModelEntry => viewModelEntry.Value.DataEntry.SystemOwner == targetSystem);

        foreach (var viewModelPair in pendingForRemoval)
        {
          var oscilloscopeEntry = viewModelPair.Value.DataEntry;
          if (oscilloscopes.IndexOf(oscilloscopeEntry) < 0)
          {
            idsToRemove.Add(oscilloscopeEntry.ID);
          }
        }
      }
      else
      {
        if (_currentProject != null)
        {
          var projectSystems = _currentProject.SystemsEnumerable.ToList();
          foreach (var viewModelPair in _oscilloscopeSettingsViewModels)
          {
            var oscilloscopeEntry = viewModelPair.Value.DataEntry;
            IZenneTraSystem oscilloscopeSystem = oscilloscopeEntry.SystemOwner;
            if (projectSystems.IndexOf(oscilloscopeSystem) < 0)
            {
              idsToRemove.Add(oscilloscopeEntry.ID);
            }
          }
        }
        else
        {
          // Remove all, if there is no project open
          _oscilloscopeSettingsViewModels.ToList().ForEach(e => idsToRemove.Add(e.Key));
        }
      }

      // Every stale view model is detached before any is removed, while all collected IDs are
      // still present for the indexer.
      if (idsToRemove.Count > 0)
      {
        // Detach viewmodel to available model (oscilloscope collection)
        idsToRemove.ForEach(id => _oscilloscopeSettingsViewModels[id].Detach());
        idsToRemove.ForEach(id => _oscilloscopeSettingsViewModels.Remove(id));
      }

    } // RemoveNonExistentOscilloscopesViewModels

    private void OnProjectServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var propertyName = e.PropertyName;

      if (propertyName == nameof(IProjectService.Project))
      {
        ProjectSystemsChanged();
        return;
      }
      // The new current system is taken only while a project is set; its collection is subscribed
      // and the view rebuilt after the old subscription is removed.
      if (propertyName == nameof(IProjectService.CurrentSystem))
      {
        if (_currentSystem != null)
        {
          if (_currentSystem.Oscilloscopes != null)
            ((INotifyCollectionChanged)_currentSystem.Oscilloscopes).CollectionChanged -= OnSystemOscilloscopesCollectionChanged;
        }

        _currentSystem = _currentProject != null ?
          _projectService.CurrentSystem : // may invariably be null.
          null;

        if (_currentSystem != null)
        {
          ((INotifyCollectionChanged)_currentSystem.Oscilloscopes).CollectionChanged += OnSystemOscilloscopesCollectionChanged;
        }

        UpdateCurrentSystemOscilloscopes();
      }
    } // OnProjectServicePropertyChanged()

    private void OnProjectPropertyChanged(
        object sender,
        PropertyChangedEventArgs e)
    {
      // Other project property changes are ignored.
      if (e.PropertyName == nameof(ZenneTraProject.Systems))
      {
        // Project systems has been modified
        ProjectSystemsChanged();
      }
    }

    /// <summary>
    /// Any add, remove, move or reset triggers a full rebuild rather than an incremental update.
    /// </summary>
    private void OnSystemOscilloscopesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      UpdateCurrentSystemOscilloscopes();
    }

  } // OscilloscopesViewModel
}
