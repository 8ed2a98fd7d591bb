/*
 * Shows a modal dialog for choosing another channel of the same oscilloscope to bind a given
 * channel to, and returns that choice. The static Execute builds the view model, whose constructor
 * works out the candidate channels and a default choice. The instance Execute then shows the
 * window with this view model as its DataContext and reads BindToChannel once the user confirms.
 */
namespace TelleVel.ViewModels.Dialogs
{
    using GalaSoft.MvvmLight;
    using TelleVel.Models.DataEntries.Interfaces;
    using TelleVel.Views.Dialogs;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// The BindOscilloscopeChannelDialog view model.
    /// </summary>
    public class BindOscilloscopeChannelDialogViewModel : ViewModelBase
    {
        public static IOscilloscopeChannel Execute(IOscilloscopeChannel oscilloscopeChannel)
        {
            var viewModel = new BindOscilloscopeChannelDialogViewModel(oscilloscopeChannel);
            return viewModel.Execute();
        }

        public IOscilloscopeChannel Channel { get; private set; }

        public IEnumerable<IOscilloscopeChannel> Others { get; private set; }

        public IOscilloscopeChannel BindToChannel { get; set; }

        protected BindOscilloscopeChannelDialogViewModel(IOscilloscopeChannel oscilloscopeChannel)
        {
            this.Channel = oscilloscopeChannel;

            var id = oscilloscopeChannel.ID;
            // Others is a deferred LINQ query over AllChannels, so it is evaluated again on every
            // enumeration. It leaves out the channel itself and every channel whose
            // BindedToChannelID is not Guid.Empty.
            this.Others = oscilloscopeChannel.Oscilloscope.AllChannels.Where(c => !c.ID.Equals(id) && c.BindedToChannelID == Guid.Empty);

            var bindedToChannel = oscilloscopeChannel.BindedToChannelID;
            if (bindedToChannel != Guid.Empty)
            {
                // First throws when the current binding target is not among Others. The empty
                // catch then leaves BindToChannel null, and the fallback below takes over.
                try
                {
                    this.BindToChannel = this.Others.First(c => c.ID.Equals(bindedToChannel));
                }
                catch { }
            }

            // If Others is empty, this First throws InvalidOperationException out of the
            // constructor.
            if (this.BindToChannel == null)
                this.BindToChannel = this.Others.First();
        }

        protected IOscilloscopeChannel Execute()
        {
            var dialog = new BindOscilloscopeChannelDialog
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            };

            var result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var boundChannel = this.BindToChannel;
                // Null comes back when the dialog is cancelled or closed, and also when the choice
                // equals the existing binding. A non-null result therefore always names a
                // different channel.
                if (boundChannel != null && !boundChannel.ID.Equals(this.Channel.BindedToChannelID))
                    return boundChannel;
            }

            return null;
        }
    }
}
