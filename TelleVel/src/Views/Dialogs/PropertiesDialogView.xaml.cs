/*
 * Code-behind for a property grid window. Pressing Enter in a text box moves focus to the grid,
 * which confirms the typed value. Closing the window refocuses the grid and then clears the
 * DataContext. Once the grid has loaded, the row whose key matches the Name description is hidden.
 */
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.techbase.general;
using lanbenia.wpfbase.controls;
using TelleVel.Models.Helpers;
using TelleVel.ViewModels.DlgService;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelleVel.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for PropertiesDialogView.xaml
    /// </summary>
    public partial class PropertiesDialogView : DialogWindow, IModelessDialog
    {
        public PropertiesDialogView()
        {
            InitializeComponent();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            //装饰了提交按钮的内容被编辑 支持回车确认输入内容
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                propertyDataGrid.Focus();
            }
        }

        /// <summary>
        /// Focus moves to the grid before the DataContext is cleared, so a pending text box edit
        /// reaches the old view model first; the close itself is never cancelled here.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            propertyDataGrid.Focus();
            e.Cancel = false;
            DataContext = null;
        }

        /// <summary>
        /// Scans the grid items in order and collapses the row of the first KeyValuePair whose Key
        /// equals the Name description.
        /// </summary>
        private void DGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is DataGrid grid)
            {
                var i = 0;
                foreach (var o in grid.Items)
                {
                    if (o is KeyValuePair keyValuePair)
                    {
                        if (keyValuePair.Key == PropertiesType.Name.GetDescription())
                        {
                            var row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(i);
                            row.Visibility = Visibility.Collapsed;

                            // Only the first matching row is hidden.
                            break;
                        }
                    }
                    // i is incremented for every item, not only KeyValuePair ones, so it stays
                    // equal to the item's position for ContainerFromIndex.
                    i++;
                }
            }
        }
    }
}
