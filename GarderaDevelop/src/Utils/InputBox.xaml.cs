/*
 * A WPF dialog that collects a target IP address and TCP port, validates them through
 * IDataErrorInfo, and tests them with an asynchronous connect before saving them to application
 * settings. Shortly after loading, a timer fills the fields from the saved settings. Save is
 * enabled only while no evaluated field has an error and no attempt is pending. Save starts a
 * connect through SocketAsyncEventArgs, and the completion marshals the status back to the UI
 * thread. On success, a one-second timer writes the settings and closes the dialog with a true
 * result, while Close during a pending attempt cancels it instead of closing.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Gardera.Develop.MicroWorkflow.Core;
using Gardera.Develop.MicroWorkflow.Test.Properties;

namespace Gardera.Develop.Utils
{
    public partial class InputBox : Window, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Holds the latest validation result for each field name, so the indexer can tell whether
        /// any field has an error, not only the one being queried.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, ValidationErrorArgs> _validationRegister = new System.Collections.Generic.Dictionary<string, ValidationErrorArgs>();
        /// <summary>
        /// Shared by the deferred-load timer and the post-connect timer; each tick handler stops
        /// it, unhooks itself and sets it to null.
        /// </summary>
        private DispatcherTimer _delay;
        /// <summary>
        /// Holds the args of the pending connect and is null otherwise; CloseExecuted reads it to
        /// cancel the attempt.
        /// </summary>
        private SocketAsyncEventArgs _sa;

        public InputBox()
        {
            InitializeComponent();
            Loaded += ThisLoaded;
            Closing += ThisClosing;

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, CloseExecuted, CloseCanExecute));
            // Save's enabled state depends on HasError and IsBusy, which are plain properties, so
            // it is refreshed only by the InvalidateRequerySuggested calls.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, SaveExecuted, SaveCanExecute));
        }

        private void ThisLoaded(object sender, RoutedEventArgs e)
        {
            // Settings are applied from a timer tick 100 ms after Loaded, not in Loaded itself.
            _delay = new DispatcherTimer();
            _delay.Interval = TimeSpan.FromMilliseconds(100);
            _delay.Tick += DeferredInitTick;
            _delay.Start();
        }

        private void DeferredInitTick(object sender, EventArgs e)
        {
            _delay.Stop();
            _delay.Tick -= DeferredInitTick;
            _delay = null;

            // Setting these makes bindings query the indexer, which recomputes HasError.
            TargetIp = Settings.Default.TargetIP;
            TargetPort = Settings.Default.TargetPort;

            // HasError is not observed by the command system, so a requery is forced so that
            // Save's enabled state follows the loaded values.
            CommandManager.InvalidateRequerySuggested();
        }

        public static readonly DependencyProperty TargetIpProperty =
            DependencyProperty.Register("TargetIp", typeof(string), typeof(InputBox), new PropertyMetadata(null, (obj, args) => { }));

        public string TargetIp
        {
            get
            {
                return (string)GetValue(TargetIpProperty);
            }
            set
            {
                SetValue(TargetIpProperty, value);
            }
        }

        public static readonly DependencyProperty TargetPortProperty =
            DependencyProperty.Register("TargetPort", typeof(string), typeof(InputBox), new PropertyMetadata(null, (obj, args) => { }));

        public string TargetPort
        {
            get
            {
                return (string)GetValue(TargetPortProperty);
            }
            set
            {
                SetValue(TargetPortProperty, value);
            }
        }

        public static readonly DependencyProperty StatusTextProperty =
            DependencyProperty.Register("StatusText", typeof(string), typeof(InputBox), new PropertyMetadata(null));

        public string StatusText
        {
            get
            {
                return (string)GetValue(StatusTextProperty);
            }
            private set
            {
                SetValue(StatusTextProperty, value);
            }
        }

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(InputBox), new PropertyMetadata(false, (obj, args) => { }));

        public bool IsBusy
        {
            get
            {
                return (bool)GetValue(IsBusyProperty);
            }
            private set
            {
                SetValue(IsBusyProperty, value);
            }
        }

        void CloseCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void CloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // While busy, Close cancels the pending connect; the completion then reports the
            // failure status and clears IsBusy, so a later Close shuts the window.
            if (IsBusy)
            {
                // Read once: a completion on a pool thread may clear _sa at any moment.
                SocketAsyncEventArgs sa = _sa;
                if (sa != null)
                    Socket.CancelConnectAsync(sa);
            }
            else
            {
                this.DialogResult = false;
                this.Close();
            }
        }

        void ThisClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing from the title bar while a connect is pending acts as Cancel, so a late
            // success never closes a closed window or leaves its socket to nobody.
            if (IsBusy)
            {
                e.Cancel = true;
                // Null args are passed because CloseExecuted does not read them.
                CloseExecuted(this, null);
            }
        }

        void SaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !HasError && !IsBusy;
        }

        void SaveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TryConnect();
        }

        void ConfirmClose()
        {
            // Reached only from ConnectionSucceededTick, so only values that connected are saved.
            Settings.Default.TargetIP = TargetIp;
            Settings.Default.TargetPort = TargetPort;

            Settings.Default.Save();

            this.DialogResult = true;
            this.Close();
        }

        private void OnValidateField(ValidationErrorArgs args)
        {
            if (args.FieldName == "TargetIp")
            {
                IPAddress tmp;
                // A null or unparsable text fails TryParse and yields the message; any field name
                // other than these two leaves ErrorMessage unset, which counts as no error.
                if (!IPAddress.TryParse(TargetIp, out tmp))
                {
                    args.ErrorMessage = "This does not appear as a valid IPv4 adress.";
                    return;
                }
            }
            else if (args.FieldName == "TargetPort")
            {
                int tmp;
                // "0" and "70000" fail the range check, "abc" fails parsing, and "8080" passes;
                // IPEndPoint.MaxPort is 65535.
                if (string.IsNullOrWhiteSpace(TargetPort) || !int.TryParse(TargetPort, out tmp) || tmp < 1 || tmp > IPEndPoint.MaxPort)
                    args.ErrorMessage = "The port must be an integer value ranging from 1 to 65535.";
            }
        }

        #region IDataErrorInfo Members

        public string Error { get; private set; }

        public bool HasError { get; private set; }

        public string this[string columnName]
        {
            get
            {
                // Each query validates the named field, stores the result, then scans all stored
                // results: HasError is true if any message is non-blank, and Error takes the first
                // such message in dictionary order. The return value is this field's message,
                // which is null when the field is valid.
                ValidationErrorArgs args = new ValidationErrorArgs(columnName);
                OnValidateField(args);
                _validationRegister[columnName] = args;

                bool hasError = false;
                Error = null;
                foreach (var v in _validationRegister.Values)
                {
                    if (!string.IsNullOrWhiteSpace(v.ErrorMessage))
                    {
                        hasError = true;
                        Error = v.ErrorMessage;
                        break;
                    }
                }
                HasError = hasError;
                return args.ErrorMessage;
            }
        }
        #endregion

        private void TryConnect()
        {
            // These parses assume valid fields; SaveCanExecute enables Save only while HasError is
            // false.
            IPAddress ip = IPAddress.Parse(TargetIp);
            int port = int.Parse(TargetPort);
            IPEndPoint ipe = new IPEndPoint(ip, port);

            // Setting IsBusy first disables Save and turns Close into a cancel.
            IsBusy = true;
            StatusText = "Connecting...";

            _sa = new SocketAsyncEventArgs();
            _sa.RemoteEndPoint = ipe;
            _sa.Completed += sa_Completed;

            // When this returns false the attempt finished synchronously and Completed is not
            // raised, so the finished args are handed to sa_Completed here.
            bool ok = Socket.ConnectAsync(SocketType.Stream, ProtocolType.Tcp, _sa);
            System.Console.WriteLine("ConnectAsync=" + ok);
            if (!ok)
                sa_Completed(this, _sa);
        }

        /// <summary>
        /// Runs either on a socket completion thread or synchronously from TryConnect on the UI
        /// thread.
        /// </summary>
        void sa_Completed(object sender, SocketAsyncEventArgs e)
        {
            // A true b means success: IsBusy stays true and a one-second timer closes the dialog
            // afterwards, so "Connected." is shown first.
            Action<bool, string> act = (b, s) =>
            {
                IsBusy = b;
                StatusText = s;
                CommandManager.InvalidateRequerySuggested();

                if(b)
                {
                    _delay = new DispatcherTimer();
                    _delay.Interval = TimeSpan.FromMilliseconds(1000);
                    _delay.Tick += ConnectionSucceededTick;
                    _delay.Start();
                }
            };

            bool isBusy;
            string statusText;
            // On success, the socket gets 2000 ms send and receive timeouts and is kept in
            // ConnectionSocket; on failure, the status is the SocketError name, for example
            // "ConnectionRefused".
            if (e.SocketError == SocketError.Success)
            {
                Socket so = e.ConnectSocket;
                so.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, true);
                so.SendTimeout = 2000;
                so.ReceiveTimeout = 2000;

                ConnectionSocket = so;
                isBusy = true;
                statusText = "Connected.";
            }
            else
            {
                isBusy = false;
                statusText = e.SocketError + "";
            }
            // Cleared before dispatching, so a Close from this point on no longer tries to cancel.
            _sa = null;

            // Invoke blocks this thread until the UI update has run; when already on the UI
            // thread, it runs the delegate directly.
            Dispatcher.Invoke(act, isBusy, statusText);

            // Each attempt creates fresh args, so these are unhooked and disposed here.
            e.Completed -= sa_Completed;
            e.Dispose();
        }

        /// <summary>
        /// Set only by a successful connect; a caller reads it after the dialog returns true.
        /// </summary>
        public Socket ConnectionSocket
        {
            get;
            private set;
        }

        void ConnectionSucceededTick(object sender, EventArgs e)
        {
            _delay.Stop();
            _delay.Tick -= ConnectionSucceededTick;
            _delay = null;

            // IsBusy is cleared before ConfirmClose, so ThisClosing does not treat the close as a
            // cancel.
            IsBusy = false;
            ConfirmClose();
        }
    }
}
