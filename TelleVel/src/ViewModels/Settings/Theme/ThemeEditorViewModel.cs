/*
 * Edits named colour themes and previews the changes live. Choosing a theme resets the edit name,
 * reloads that theme's colours into ThemeColorViewModel items, applies the theme and clears
 * HasChanges. A property change on the selected colour builds a temporary theme from the saved one
 * plus the current colour values and applies it. Save, New, Remove and Undo work on the stored
 * theme list and then reselect, and HasChanges decides AllowClose.
 */
namespace TelleVel.ViewModels.Settings.Theme
{
    using CommunityToolkit.Mvvm.Input;
    using GalaSoft.MvvmLight;
    using lanbenia.pnds.view.style.Themes;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    public class ThemeEditorViewModel : ViewModelBase
    {
        public ThemeEditorViewModel()
        {
        }

        // property backing
        private string _selectedTheme = string.Empty;

        private string _themeEditName = string.Empty;

        private readonly List<ThemeColorViewModel> _colors = new List<ThemeColorViewModel>();

        private ThemeColorViewModel _selectedColor = null;

        private bool _hasChanges = false;

        public bool HasChanges
        {
            get
            {
                return this._hasChanges;
            }

            set
            {
                this._hasChanges = value;
                this.RaisePropertyChanged(nameof(this.HasChanges));
                // AllowClose is derived from this flag, so both change notifications are raised
                // together.
                this.RaisePropertyChanged(nameof(this.AllowClose));
            }
        }

        public bool AllowClose => !this._hasChanges;

        public List<string> Themes
        {
            get
            {
                var themes = Theme.LoadThemes();
                // Themes are reloaded on every read. If the current selection is not among them
                // (the initial empty string, or a deleted theme), the first name is selected
                // through the setter, which also loads colours and applies the theme. When no
                // themes exist, null is assigned, and the Single call in LoadColors throws.
                if (!themes.Select(theme => theme.Name).ToList().Contains(this._selectedTheme))
                {
                    this.SelectedTheme = themes.Select(theme => theme.Name).FirstOrDefault();
                }

                return themes.Select(theme => theme.Name).ToList();
            }
        }

        public string SelectedTheme
        {
            get
            {
                // Reading Themes has normally already corrected an unknown selection through the
                // setter, so this branch rarely finds a mismatch.
                if (!this.Themes.Contains(this._selectedTheme))
                {
                    this._selectedTheme = this.Themes.FirstOrDefault();
                    this.RaisePropertyChanged(nameof(this.SelectedTheme));
                }

                return this._selectedTheme;
            }

            set
            {
                this._selectedTheme = value;
                // Setting ThemeEditName marks HasChanges as true, so HasChanges must be reset
                // last, below.
                this.ThemeEditName = value;
                this.RaisePropertyChanged(nameof(this.SelectedTheme));

                this.LoadColors();

                Theme.ApplyTheme(this._selectedTheme);

                this.HasChanges = false;
            }
        }

        public ObservableCollection<ThemeColorViewModel> Colors
        {
            get
            {
                Theme.LoadThemes();
                // Each read returns a new collection built from the current _colors list, so
                // bindings receive a new instance after every notification.
                return new ObservableCollection<ThemeColorViewModel>(this._colors);
            }
        }

        public string ThemeEditName
        {
            get
            {
                return this._themeEditName;
            }

            set
            {
                this._themeEditName = value;
                this.HasChanges = true;
                this.RaisePropertyChanged(nameof(this.ThemeEditName));
            }
        }

        public ThemeColorViewModel SelectedColor
        {
            get
            {
                return this._selectedColor;
            }

            set
            {
                // The handler moves from the old colour to the new one, so only the selected
                // colour's edits trigger a live preview.
                if (this._selectedColor != null)
                {
                    this._selectedColor.PropertyChanged -= this.SelectedColor_PropertyChanged;
                }

                this._selectedColor = value;

                if (this._selectedColor != null)
                {
                    this._selectedColor.PropertyChanged += this.SelectedColor_PropertyChanged;
                }

                this.RaisePropertyChanged(nameof(this.SelectedColor));
            }
        }

        private void SelectedColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var tempTheme = this.CreateTempTheme();
            this.HasChanges = true;
            Theme.ApplyTheme(tempTheme);
        }

        private Theme CreateTempTheme()
        {
            // Starts from a fresh copy of the saved theme with the selected name, and Single
            // requires exactly one such theme. Each colour is overwritten from the view models,
            // and the theme is renamed to ThemeEditName.
            var theme = Theme.LoadThemes().Single(t => t.Name == this._selectedTheme);

            foreach (var vm in this.Colors)
            {
                theme.Colors[vm.Name] = vm.Code;
            }

            theme.Name = this.ThemeEditName;
            return theme;
        }

        public RelayCommand<string> SelectColorCommand
        {
            get
            {
                return this._selectColorCommand ??= new RelayCommand<string>(name =>
                {
                    this.SelectedColor = this.Colors.SingleOrDefault(c => c.Name == name);
                });
            }

            set => this._selectColorCommand = value;
        }

        private RelayCommand<string> _selectColorCommand;

        public RelayCommand SaveCommand
        {
            get
            {
                return this._saveCommand ??= new RelayCommand(() =>
                {
                    var theme = this.CreateTempTheme();
                    Theme.SaveTheme(theme);
                    // A rename is saved under the new name first, and the theme with the old name
                    // is deleted afterwards.
                    if (this.ThemeEditName != this.SelectedTheme)
                    {
                        Theme.DeleteTheme(this.SelectedTheme);
                    }

                    this.RaisePropertyChanged(nameof(this.Themes));
                    // Reselecting reloads the colours from the stored theme and clears the change
                    // flag.
                    this.SelectedTheme = theme.Name;
                    this.HasChanges = false;
                });
            }

            set => this._saveCommand = value;
        }

        private RelayCommand _saveCommand;

        public RelayCommand NewCommand
        {
            get
            {
                return this._newCommand ??= new RelayCommand(() =>
                {
                    var theme = Theme.CreateTheme();
                    this.RaisePropertyChanged(nameof(this.Themes));
                    // The setter finds the theme through LoadThemes, so the created theme must
                    // already be among the stored themes.
                    this.SelectedTheme = theme.Name;
                });
            }

            set => this._newCommand = value;
        }

        private RelayCommand _newCommand;

        public RelayCommand RemoveCommand
        {
            get
            {
                return this._removeCommand ??= new RelayCommand(() =>
                {
                    // The next read of Themes no longer finds the selection and switches to the
                    // first remaining theme.
                    Theme.DeleteTheme(this._selectedTheme);
                    this.RaisePropertyChanged(nameof(this.Themes));
                });
            }

            set => this._removeCommand = value;
        }

        private RelayCommand _removeCommand;

        public RelayCommand UndoCommand
        {
            get
            {
                return this._undoCommand ??= new RelayCommand(() =>
                {
                    // Assigning the same name runs the setter again. That reloads the stored
                    // colours, reapplies the saved theme, restores ThemeEditName and clears
                    // HasChanges.
                    this.SelectedTheme = this._selectedTheme;
                });
            }

            set => this._undoCommand = value;
        }

        private RelayCommand _undoCommand;

        private void LoadColors()
        {
            var themes = Theme.LoadThemes();

            var theme = themes.Single(t => t.Name == this.SelectedTheme);
            // The list is cleared and refilled from the stored theme's colour dictionary. Then the
            // first colour is selected, which subscribes to its changes without applying a
            // preview.
            this._colors.Clear();
            foreach (var tc in theme.Colors)
            {
                this._colors.Add(new ThemeColorViewModel(tc.Key, tc.Value));
            }

            this.RaisePropertyChanged(nameof(this.Colors));
            this.SelectedColor = this.Colors.FirstOrDefault();
        }
    }
}
