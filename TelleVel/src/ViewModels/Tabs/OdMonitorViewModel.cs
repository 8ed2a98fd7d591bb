/*
 * Backs a tab that lists every object-dictionary sub-entry of the current system's device, reads
 * their values from the connected device and writes them to a text dump. The constructor
 * subscribes to the global project service; when its CurrentSystem changes, the handler moves the
 * device subscription to the new device and rebuilds the entry list, and later device changes
 * rebuild the list again or toggle the read button. Reading runs on a background task that walks a
 * copy of the entries one at a time, advancing CurrentProgress and keeping the buttons disabled
 * until it ends. Dumping asks for a file through a save dialog and writes one formatted line per
 * entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using DeviceObjectDictionary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using lanbenia.wpfbase.dialogs;
using TelleVel.Data;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Other;
using TelleVel.Properties;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace TelleVel.ViewModels.Tabs {
    public class OdMonitorViewModel : ViewModelBase {
        //--------------------------------------------------------------------------

        private readonly IProjectService projectService;

        //--------------------------------------------------------------------------

        private ZenneTraSystem currentSystem;

        /// <summary>
        /// Drive the progress bar: MaxProgress becomes the entry count when a read starts,
        /// CurrentProgress rises by one per entry and drops back to 0 when the read ends.
        /// </summary>
        private int currentProgress;
        private int maxProgress;

        /// <summary>
        /// IsButtonsEnabled is false while the list is rebuilt or a read runs; IsReadButtonEnabled
        /// follows whether the device is connected to firmware.
        /// </summary>
        private bool isButtonsEnabled;
        private bool isReadButtonEnabled;

        /// <summary>
        /// Flat list with one CanOpenObject per sub-entry of every dictionary object.
        /// </summary>
        private List<CanOpenObject> odSubEntries = new List<CanOpenObject>();

        //--------------------------------------------------------------------------
        public OdMonitorViewModel() {
            // Only subscribes here, so the list stays empty until the service raises a
            // CurrentSystem change.
            var locator = new ViewModelLocator();

            this.projectService = locator.GlobalProjectService;
            this.projectService.PropertyChanged += OnProjectServicePropertyChange;

            this.CurrentProgress = 0;
            this.MaxProgress = 100;
        }

        //--------------------------------------------------------------------------

        public RelayCommand ReadOdValuesCommand {
            // Each access of the property creates a new RelayCommand instance.
            get { return new RelayCommand(this.OnReadOdValuesCommand); }
        }

        public RelayCommand DumpOdValuesCommand {
            get { return new RelayCommand(this.OnDumpOdValuesCommand); }
        }

        //--------------------------------------------------------------------------

        private bool _processRunning = false;

        public bool ProcessRunning {
            get => _processRunning;
            set {
                _processRunning = value;
                RaisePropertyChanged(nameof(ProcessRunning));
            }
        }

        public int CurrentProgress {
            get => currentProgress;
            set {
                currentProgress = value;
                RaisePropertyChanged(nameof(CurrentProgress));
            }
        }

        public int MaxProgress {
            get => maxProgress;
            set {
                maxProgress = value;
                RaisePropertyChanged(nameof(MaxProgress));
            }
        }

        public bool IsButtonsEnabled {
            get => isButtonsEnabled;
            set {
                isButtonsEnabled = value;
                RaisePropertyChanged(nameof(IsButtonsEnabled));
            }
        }

        public bool IsReadButtonEnabled {
            get => isReadButtonEnabled;
            set {
                isReadButtonEnabled = value;
                RaisePropertyChanged(nameof(IsReadButtonEnabled));
            }
        }

        public List<CanOpenObject> OdSubEntries {
            get => this.odSubEntries;
            private set {
                this.odSubEntries = value;
                RaisePropertyChanged(nameof(OdSubEntries));
            }
        }

        //--------------------------------------------------------------------------

        private void OnProjectServicePropertyChange(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(IProjectService.CurrentSystem)) {
                // Detach from the previous device first, so its dictionary and connection changes
                // no longer reach this view model.
                if (this.currentSystem?.SystemDevice != null) {
                    this.currentSystem.SystemDevice.PropertyChanged -= OnCurrentSystemDevicePropertyChange;
                }

                this.currentSystem = this.projectService.CurrentSystem;

                // If the new system has no device, only the field is updated; the list and button
                // states keep their previous values.
                if (this.currentSystem?.SystemDevice != null) {
                    this.currentSystem.SystemDevice.PropertyChanged += OnCurrentSystemDevicePropertyChange;
                    this.IsReadButtonEnabled = this.currentSystem.SystemDevice.ConnectionState == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware;
                    this.ReloadOdSubEntries();
                }
            }
        }

        private void OnCurrentSystemDevicePropertyChange(object sender,
                                                         PropertyChangedEventArgs e) {
            // Property names are matched as string literals, so they must match the names the
            // device raises.
            if (e.PropertyName == "DeviceDictionary") {
                this.ReloadOdSubEntries();
            }

            if (e.PropertyName == "ConnectionState") {
                this.IsReadButtonEnabled =
                    this.currentSystem.SystemDevice.ConnectionState ==
                    Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware;
            }
        }

        //--------------------------------------------------------------------------

        private void ReloadOdSubEntries() {
            // Fills the backing field directly and raises OdSubEntries once at the end, rather
            // than notifying per entry. Example: objects with 2, 1 and 4 sub-entries give a list
            // of 7.
            this.odSubEntries = new List<CanOpenObject>();

            this.IsButtonsEnabled = false;

            this.currentSystem.SystemDevice.DeviceDictionary.Objects.ToList().ForEach(x =>
                x.SubEntries.ToList().ForEach(si => this.odSubEntries.Add(new CanOpenObject(si))));

            this.IsButtonsEnabled = true;

            RaisePropertyChanged(nameof(OdSubEntries));
        }

        private void OnReadOdValuesCommand()
        {
            // When the device is not connected to firmware, the command does nothing.
            if (this.currentSystem.SystemDevice.ConnectionState == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware)
            {
                // The loop runs over a copy, so a reload that replaces OdSubEntries mid-read does
                // not change what is iterated.
                var subEntryList = OdSubEntries
                    .ToList();

                this.IsButtonsEnabled = false;
                this.IsReadButtonEnabled = false;

                this.CurrentProgress = 0;
                this.MaxProgress = subEntryList.Count();

                // The task is not awaited, so the command returns at once and the property setters
                // below raise their notifications from a thread-pool thread.
                Task.Run(async () =>
                {
                    ProcessRunning = true;
                    foreach (var odValue in subEntryList)
                    {
                        // Each read is awaited before the next starts, so device access stays
                        // sequential; the returned string overwrites the value SetValueFromInt
                        // stored.
                        odValue.Value = await ReadDataAsync(odValue);
                    }
                    // Progress goes back to 0 only after every entry has been read.
                    CurrentProgress = 0;
                    ProcessRunning = false;

                    this.IsButtonsEnabled = true;
                    this.IsReadButtonEnabled = true;
                });
            }
        }

        private async Task<string> ReadDataAsync(CanOpenObject odValue)
        {
            return await Task.Run(
                () =>
                {
                    try
                    {
                        // Incremented before the read, so the bar advances even when the read
                        // fails; with 50 entries it reaches 50 of 50 after the last one.
                        this.CurrentProgress++;

                        switch (odValue.DataType)
                        {
                            case ObjectEntryDataType.U8:
                            case ObjectEntryDataType.U16:
                            case ObjectEntryDataType.U32:
                            case ObjectEntryDataType.I8:
                            case ObjectEntryDataType.I16:
                            case ObjectEntryDataType.I32:
                                // All six integer types share one path: the index is cast to
                                // ushort, the raw integer is stored through SetValueFromInt and
                                // its string form returned.
                                odValue.SetValueFromInt(this.currentSystem.SystemDevice.ReadObject((ushort)odValue.Index, odValue.SubIndex));
                                return odValue.Value.ToString();
                            case ObjectEntryDataType.VS:
                                // VS entries are read as text and returned unchanged.
                                return this.currentSystem.SystemDevice.ReadString((ushort)odValue.Index, odValue.SubIndex);

                            default:
                                // Any other data type is not read and yields an empty string.
                                return string.Empty;
                        }
                    }
                    catch (DorlaDor.DorlaDorException)
                    {
                        // Only DorlaDorException is turned into "0"; other exceptions leave this
                        // task faulted and propagate through the await in the read loop.
                        return "0";
                    }
                });
        }

        //--------------------------------------------------------------------------

        private void OnDumpOdValuesCommand() {
            // Dumps go into a Dumps folder beside the executable unless the user picks another
            // location.
            string path = System.Windows.Forms.Application.StartupPath + "\\Dumps";
            // The default name uses the value of the first entry with index 0x1008; if that entry
            // is missing or its value is still empty, a timestamp in the resource format is used
            // instead.
            var id = this.OdSubEntries.FirstOrDefault(se => se.Index == 0x1008)?.Value;
            if (string.IsNullOrEmpty(id))
                id = DateTime.Now.ToString(Resources.OdMonitorViewModel_OnDumpOdValuesCommand_yyyyMMddHHmmssffff);
            var fileName = string.Format(Resources.OdMonitorViewModel_OnDumpOdValuesCommand__0__Dump_txt, id);
            string savePath = path + "\\" + fileName;
            // Created beforehand so the dialog can open in it.
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            try {
                saveFileDialog.InitialDirectory = path;
                saveFileDialog.FileName = fileName;
                // Cancelling the dialog writes nothing; on OK the path the user picked is used,
                // not savePath.
                if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                    try {
                        List<string> fileLines = new List<string>();
                        foreach (var subEntry in this.OdSubEntries) {
                            // Lines follow list order and hold whatever values the last read left.
                            fileLines.Add(subEntry.ToDumpFormattedString());
                        }

                        // Replaces any existing file at the chosen path.
                        File.WriteAllLines(saveFileDialog.FileName, fileLines);

                        MessageBoxHelper.Show(TelleVel.Properties.Resources.OdMonitorViewModel_OnDumpOdValuesCommand_The_controller_memory_was_dumped_successfully_);
                    }
                    catch (IOException ex) {
                        // IO failures and all other exceptions each get their own message, both
                        // including the exception text.
                        MessageBoxHelper.Show(string.Format(TelleVel.Properties.Resources.OdMonitorViewModel_OnDumpOdValuesCommand_Fail_to_save_project___0_, ex.Message));
                    }
                    catch (Exception ex) {
                        MessageBoxHelper.Show(string.Format(TelleVel.Properties.Resources.OdMonitorViewModel_OnDumpOdValuesCommand_Some_problem_occurred_when_trying_to_save_project___0_, ex.Message));
                    }
                }
            }
            finally {
                // ReSharper disable once ConstantNullCoalescingCondition
                saveFileDialog?.Dispose();
            }
        }

        //--------------------------------------------------------------------------
    }
}
