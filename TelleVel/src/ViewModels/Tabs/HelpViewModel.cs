/*
 * Drives the help tab. A help topic id that arrives by messenger is turned into a page address by
 * the help service and stored in WebBrowserSource, and Header, BrowserVisible and
 * HistoryBackEnabled are then updated from it. The help service holds the shared state: the
 * current topic, the history and the auto-refresh flag. After every load or back step, this view
 * model re-reads that state and raises the change notifications itself. The WebBrowserSource
 * setter also reaches into the shared browser control to navigate it again or to scroll it to the
 * top.
 */
using System;
using System.ComponentModel;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using TelleVel.Common;
using TelleVel.Controls.Helpers;
using TelleVel.Data;
using lanbenia.pnds.service.help;
using TelleVel.Properties;

namespace TelleVel.ViewModels.Tabs
{
    public class HelpViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly IProjectService _projectService;
        private readonly IHelpService _helpService;

        /// <summary>
        /// Last address assigned to WebBrowserSource; the setter compares each new assignment
        /// against this value.
        /// </summary>
        private string _webBrowserSource;
        private string _header = string.Empty;
        private bool _isBusy = false;
        private bool _isApplicationBusy = false;

        public HelpViewModel(IProjectService projectService, UIControlService uIControlService,
            IHelpService helpService)
        {
            _projectService = projectService ?? throw new ArgumentNullException(nameof(projectService));

            _helpService = helpService ?? throw new ArgumentNullException(nameof(helpService));

            projectService.PropertyChanged += OnProjectPropertyChanged;
            UiControlService = uIControlService ?? throw new ArgumentNullException(nameof(uIControlService));
            uIControlService.PropertyChanged += SetEnableDisableControlsState;

            // Registered without a token, so every NotificationMessage<string> sent without a
            // token reaches OnLoadHelp, which filters by the notification text.
            MessengerInstance.Register<NotificationMessage<string>>(this, OnLoadHelp);            
        }

        public UIControlService UiControlService { get; set; }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged();
            }
        }   
        
        public bool IsApplicationBusy
        {
            get => _isApplicationBusy;
            set
            {
                _isApplicationBusy = value;
                RaisePropertyChanged();
                // BrowserVisible and IsBrowserInFront are raised here too, so bindings that depend
                // on the busy state re-evaluate together. IsBrowserInFront is simply the inverse
                // of this flag.
                RaisePropertyChanged(nameof(BrowserVisible));
                RaisePropertyChanged(nameof(IsBrowserInFront));
            }
        }     
        
        public bool IsBrowserInFront => !IsApplicationBusy;

        /// <summary>
        /// The flag is stored in the help service, so reading it always gives the service's current
        /// value. Setting it also broadcasts the bool under the token AutoRefreshHelp.
        /// </summary>
        public bool AutoRefreshHelp
        {
            get => _helpService.AutoRefreshHelp;
            set
            {
                _helpService.AutoRefreshHelp = value;
                RaisePropertyChanged();
                MessengerInstance.Send(value, "AutoRefreshHelp");
            }
        }

        public string WebBrowserSource
        {
            get => _webBrowserSource;
            set
            {
                // Set returns true when the stored value changed, so the browser handling below
                // runs only when the same address is assigned again, for example when the same
                // topic is loaded twice in a row.
                if (Set(ref _webBrowserSource, value))
                {
                    return;
                }

                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                var browser = WebBrowserUtility.TheWebBrowser;
                // If the shared browser is absent or bound to another data context, nothing more
                // is done.
                if (browser?.DataContext != this)
                {
                    return;
                }

                // Any exception from navigating or from the COM document is swallowed, so setting
                // this property does not throw.
                try
                {
                    var source = browser.Source;
                    var absoluteUri = source?.AbsoluteUri;
                    // When the browser shows a different page than the requested address, it is
                    // sent back to that address. When it already shows that page, the document is
                    // scrolled to its top through the dynamic parentWindow object instead.
                    if (absoluteUri != null && !absoluteUri.Equals(value))
                    {
                        browser.Source = new Uri(value);
                        return;
                    }

                    dynamic doc = browser.Document;
                    if (doc != null)
                    {
                        var parentwindow = doc.parentWindow;
                        if (parentwindow != null)
                        {
                            parentwindow.ScrollTo(0, 0);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        public string Header
        {
            get => _header;
            set
            {
                _header = value; 
                RaisePropertyChanged();
            }
        }

        public bool BrowserVisible
        {
            // True as soon as the help service has a current topic; the busy flags play no part in
            // it.
            get => _helpService.CurrentHelpInfo != null;
        }

        public bool HistoryBackEnabled
        {
            // True only while the service's history exists and holds at least one entry.
            get => _helpService.History != null && _helpService.History.Count > 0;
        }

        public bool IsVisible
        {
            get => _projectService.HasProject;
        }

        public RelayCommand HistoryBackCommand
        {
            // Each read creates a new RelayCommand with no CanExecute predicate.
            get => new RelayCommand(HistoryBack);
        }

        private void HistoryBack()
        {
            // HistoryMoveBack(1) steps one entry back and returns that topic's address. Header and
            // both flags are then refreshed from the service's current topic.
            WebBrowserSource = _helpService.HistoryMoveBack(1);

            Header = _helpService.CurrentHelpInfo.Caption;
            RaisePropertyChanged(nameof(BrowserVisible));
            RaisePropertyChanged(nameof(HistoryBackEnabled));
        }

        public void OnLoadHelp(NotificationMessage<string> notificationMessage)
        {
            if (notificationMessage.Notification != "ShowHelpByIndex")
            {
                return;
            }

            if (string.IsNullOrEmpty(notificationMessage.Content))
            {
                return;
            }

            // The help tab is asked to show itself before the topic loads.
            MessengerInstance.Send(true, "TabHelpIsVisible");

            var indexerIdInPcBus = notificationMessage.Content;

            // The Header and the flags below are read from the service after the load, so they
            // reflect whatever topic the service now holds as current.
            WebBrowserSource = _helpService.LoadHelpTopic(indexerIdInPcBus);

            Header = _helpService.CurrentHelpInfo.Caption;

            RaisePropertyChanged(nameof(BrowserVisible));
            RaisePropertyChanged(nameof(HistoryBackEnabled));
        }

        private void OnProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "HasProject")
            {
                return;
            }

            RaisePropertyChanged(nameof(IsVisible));
            // When the project goes away, an empty topic id is loaded. Header is read with a
            // null-conditional here because the service may then have no current topic.
            if (!IsVisible)
            {
                WebBrowserSource = _helpService.LoadHelpTopic(string.Empty);
                Header = _helpService.CurrentHelpInfo?.Caption;
                RaisePropertyChanged(nameof(BrowserVisible));
                RaisePropertyChanged(nameof(HistoryBackEnabled));
            }
        }

        public void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy")
            {
                IsBusy = UiControlService.IsBusy;
            }
        }
    }
}
