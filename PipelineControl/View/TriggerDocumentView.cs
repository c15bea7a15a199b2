/*
 * Binds the trigger document's controls to a TriggerDocumentViewModel through the DataContext, and
 * handles in code the few things a binding cannot. Nearly every binding is made in the constructor
 * with a path only, so it resolves against whatever view model is set as DataContext later. The
 * calendar password is pushed to the view model from PasswordChanged and filled in once on Loaded.
 * The manual duration timecode control is kept in step by hand, and the current view model is held
 * in a field so its change handlers can be detached when the DataContext changes. The clip area
 * switches between ClipsView and TabularClipsView templates, and a deactivation request is
 * answered with a Yes/No message box.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Obratia.Soa.Application.Controls;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ViewModel;
using UserControl = System.Windows.Controls.UserControl;
using MessageBox = Obratia.Soa.Application.Pipeline.Controls.MessageBox;
using Obratia.Soa.Application.Pipeline.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for TriggerDocumentView.xaml
    /// </summary>
    public partial class TriggerDocumentView : DocumentView
    {
        public TriggerDocumentView()
        {            
            // InitializeComponent must run before any SetBinding call, because it creates the
            // named elements the rest of the constructor uses.
            InitializeComponent();

            // Path-only bindings take their source from the inherited DataContext, so they resolve
            // once a view model is assigned and again whenever it is replaced.
            ClipNameWarning.SetBinding(TextBlock.TextProperty,
                                       new Binding("ClipNameWarning"));

            ClipNameWarning.SetBinding(VisibilityProperty,
                                       new Binding("ClipNameWarningVisibilty"));


            RS422Warning.SetBinding(TextBlock.TextProperty,
                                    new Binding("RS422Warning"));

            RS422Warning.SetBinding(VisibilityProperty,
                                    new Binding("RS422WarningVisibilty"));


            WebServicePort.SetBinding(TextBox.TextProperty,
                                      new Binding("WebServicePort"));


            WebServiceEnabled.SetBinding(CheckBox.IsCheckedProperty,
                                         new Binding("WebServiceEnabled"));

            CalendarHost.SetBinding(TextBox.TextProperty,
                                    new Binding("CalendarHost"));
        
            // The string overload of SetBinding builds a binding on that path; the three calendar
            // inputs share the EnableCalendarControls switch.
            CalendarHost.SetBinding(IsEnabledProperty, 
                                    "EnableCalendarControls");
            
            CalendarUser.SetBinding(TextBox.TextProperty,
                                    new Binding("CalendarUser"));
            
            CalendarUser.SetBinding(IsEnabledProperty,
                                    "EnableCalendarControls");
            
            // PasswordBox.Password is not a dependency property and cannot be bound, so every
            // change is copied to the view model by the handler instead.
            CalendarPassword.PasswordChanged +=CalendarPassword_PasswordChanged;
                                    
                                   
            CalendarPassword.SetBinding(IsEnabledProperty,
                                        "EnableCalendarControls");
                
            CalendarEnabled.SetBinding(CheckBox.IsCheckedProperty,
                                       new Binding("CalendarEnabled"));

            // CalendarLicensed and CalendarText read the same CalendarLicensed flag through
            // different converters; with BooleanToVisibilityConverter, CalendarText is Visible
            // when the flag is true and Collapsed when it is false.
            CalendarLicensed.SetBinding(VisibilityProperty,
                                        new Binding("CalendarLicensed")
                                        {
                                            Converter = new BoolToInvisibilityConverter()
                                        });

            CalendarText.SetBinding(VisibilityProperty,
                                    new Binding("CalendarLicensed")
                                    {
                                        Converter = new BooleanToVisibilityConverter()
                                    });

            CalendarConnectionTest.SetBinding(ButtonBase.CommandProperty, new Binding("CalendarConnectionTestCommand"));

            // The response is shown both as text and as a tooltip, so a long message cut off in
            // the layout can still be read in full.
            TestResponse.SetBinding(TextBlock.TextProperty, "CalendarResponse");
            TestResponse.SetBinding(ToolTipProperty, "CalendarResponse");
            TestResponse.SetBinding(TextBlock.ForegroundProperty, "TestResponseBrush");
           

            TimeCodeBreakEnabled.SetBinding(CheckBox.IsCheckedProperty,
                                            new Binding("TimecodeBreakEnabled"));

            RS422Enabled.SetBinding(CheckBox.IsCheckedProperty,
                                    new Binding("RS422Enabled"));

            ManualEnabled.SetBinding(CheckBox.IsCheckedProperty,
                                     new Binding("ManualEnabled"));

            // This is the starting template; the DataContextChanged handler replaces it with the
            // tabular one when the view model says so.
            TriggerClips.ContentTemplate = GetDataTemplate(typeof(ClipsView), typeof(LogClipsViewModel));
            
            TriggerClips.SetBinding(ContentControl.ContentProperty,
                                    new Binding("ClipsViewModel"));

            // ClipName gets ClipNameViewModel as its own DataContext, so the bindings inside it
            // resolve against that object rather than this view's view model.
            ClipName.SetBinding(DataContextProperty, new Binding("ClipNameViewModel"));

            ManualStartStop.SetBinding(CheckBox.IsCheckedProperty,
                                       new Binding("ManualStartStop"));

            // Both brushes are looked up in application resources; FindResource throws if a key is
            // missing, and the "as" cast yields null if the resource is not a Brush.
            ManualStartStopContent.SetBinding(Shape.FillProperty,
                                              new Binding("ManualStartStop")
                                              {
                                                  Converter =
                                                      new BoolToBrushConverter(System.Windows.Application.Current.FindResource("NotOpenedStateBrush") as Brush,
                                                                               System.Windows.Application.Current.FindResource("OpenedStateBrush") as Brush)
                                              });

            ManualStartStop.SetBinding(IsEnabledProperty,
                                       new Binding("ManualStartStopEnabled"));

            // ManualDuration's enabled state follows ManualStartStop through
            // BoolToOppositeBoolConverter, while its value is synchronized in code.
            var manualidEnabledBinding = new Binding("ManualStartStop")
            {
                Converter = new BoolToOppositeBoolConverter()
            };

            ManualDuration.SetBinding(IsEnabledProperty, manualidEnabledBinding);

            // OneTime bindings read MinSegments, SegmentIncrement and MaxSegments when the data
            // context is applied and ignore later change notifications from the view model.
            var segmentMinimumBinding = new Binding("MinSegments")
                                        {
                                            Mode = BindingMode.OneTime
                                        };
            Segments.SetBinding(NumericUpDown.MinValueProperty, segmentMinimumBinding);

            var segmentIncrementBinding = new Binding("SegmentIncrement")
                                          {
                                              Mode = BindingMode.OneTime
                                          };
            Segments.SetBinding(NumericUpDown.IncrementProperty, segmentIncrementBinding);

            var segmentMaximumBinding = new Binding("MaxSegments")
                                        {
                                            Mode = BindingMode.OneTime
                                        };
            Segments.SetBinding(NumericUpDown.MaxValueProperty, segmentMaximumBinding);


            Segments.SetBinding(NumericUpDown.ValueProperty, new Binding("Segments"));


            // The slider and the text beside it both use the nested path
            // TriggerDocument.TimecodeBreakThreshold; the text is OneWay so it only displays the
            // value.
            BreakThreshold.SetBinding(RangeBase.ValueProperty,
                                      new Binding("TriggerDocument.TimecodeBreakThreshold"));

            BreakThreshold.SetBinding(IsEnabledProperty,
                                      new Binding("BreakThresholdEnabled"));

            BreakThresholdValue.SetBinding(TextBlock.TextProperty,
                                           new Binding("TriggerDocument.TimecodeBreakThreshold")
                                           {
                                               Mode = BindingMode.OneWay,
                                           });


            Activated.SetBinding(ToggleButton.IsCheckedProperty,
                                 new Binding("Activated"));

            DefaultMetadataLabelsView.ContentTemplate =
                    GetDataTemplate(typeof(DefaultMetadataLabelsView), typeof(ScheduleClipsViewModel));

            DefaultMetadataLabelsView.SetBinding(ContentControl.ContentProperty,
                                                 new Binding("ClipsViewModel"));

            CloseDocument.SetBinding(ButtonBase.CommandProperty, 
                                     new Binding("CloseCommand"));
            
            // One Binding object is shared by six controls; each SetBinding creates a separate
            // expression, so they all follow ControlsEnabled independently.
            var controlsEnabledBinding = new Binding("ControlsEnabled");

            ManualEnabled.SetBinding(IsEnabledProperty, controlsEnabledBinding);
            TimeCodeBreakEnabled.SetBinding(IsEnabledProperty, controlsEnabledBinding);
            RS422Enabled.SetBinding(IsEnabledProperty, controlsEnabledBinding);
            WebServiceEnabled.SetBinding(IsEnabledProperty, controlsEnabledBinding);
            WebServicePort.SetBinding(IsEnabledProperty, controlsEnabledBinding);
            CalendarEnabled.SetBinding(IsEnabledProperty, controlsEnabledBinding);

            ClearAllClips.Click += ClearAllClips_Click;
            ClipView.Click += ClipView_Click;
            ListView.Click += ListView_Click;

            // Chooses the clip template from the view model's saved display mode each time the
            // DataContext changes.
            DataContextChanged += TriggerDocumentView_DataContextChanged;

            // Tooltips are set directly from the resource strings and are not bound.
            CloseDocument.ToolTip = Properties.Resources.CloseTabToolTip;
            WebServiceEnabled.ToolTip = Properties.Resources.WebServiceTriggerToolTip;
            ManualEnabled.ToolTip = Properties.Resources.ManualTriggerToolTip;
            RS422Enabled.ToolTip = Properties.Resources.RS422TriggerToolTip;
            TimeCodeBreakEnabled.ToolTip = Properties.Resources.TimeCodeBreakToolTip;
            ManualDuration.ToolTip = Properties.Resources.ManualTriggerDurationToolTip;
            Loaded += TriggerDocumentView_Loaded;
        }

        /// <summary>
        /// Unsubscribes first so the seeding runs only on the first Loaded. Setting Password raises
        /// PasswordChanged, which writes the same value back into the view model.
        /// </summary>
        private void TriggerDocumentView_Loaded(object sender, RoutedEventArgs e)
        {
           // Not able to bin against "password", so we reset password onces binding are all wired.
            Loaded -= TriggerDocumentView_Loaded;
            TriggerDocumentViewModel viewModel = DataContext as TriggerDocumentViewModel;
            if (viewModel != null)
            {
                CalendarPassword.Password = viewModel.CalendarPassword;
            }
        }

        private void CalendarPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            TriggerDocumentViewModel viewModel = DataContext as TriggerDocumentViewModel;
            if (viewModel != null)
            {
                viewModel.CalendarPassword = CalendarPassword.Password;
            }
        }

        /// <summary>
        /// Reads IsDisplayingTabular, which the ListView and ClipView click handlers store, so a
        /// view model keeps its list or card mode when it is shown again. With no view model, the
        /// card ClipsView is used.
        /// </summary>
        private void TriggerDocumentView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = DataContext as TriggerDocumentViewModel;

            if (viewModel != null && viewModel.IsDisplayingTabular)
            {
                TriggerClips.ContentTemplate = GetDataTemplate(typeof(TabularClipsView), typeof(LogClipsViewModel));
            }
            else
            {
                TriggerClips.ContentTemplate = GetDataTemplate(typeof(ClipsView), typeof(LogClipsViewModel));                
            }

            // The content binding is set again after each template change, as in the two click
            // handlers.
            TriggerClips.SetBinding(ContentControl.ContentProperty,
                                    new Binding("ClipsViewModel"));
        }

        /// <summary>
        /// Runs after base handling for every dependency property change, but acts only on
        /// DataContext. The previous view model is kept in triggerDocumentViewModel because
        /// DataContext already holds the new value and the old one's handlers must still be
        /// removed.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property.Name == "DataContext")
            {
                var viewModel = DataContext as TriggerDocumentViewModel;

                // With no view model, the duration control is disconnected and any tracked view
                // model and its model are unsubscribed, so events from them no longer reach this
                // view.
                if (viewModel == null)
                {
                    ManualDuration.ValueChanged -= OnManualDurationValueChanged;

                    if (triggerDocumentViewModel == null)
                        return;

                    triggerDocumentViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                    triggerDocumentViewModel.Model.PropertyChanged -= DocumentModel_PropertyChanged;
                    triggerDocumentViewModel = null;

                    return;
                }

                if (triggerDocumentViewModel != null)
                {
                    triggerDocumentViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                    triggerDocumentViewModel.Model.PropertyChanged -= DocumentModel_PropertyChanged;
                }

                // The ValueChanged handler is detached while Value is set from the view model, so
                // the change is not sent straight back to ManualDuration. It is then attached
                // again for user edits.
                ManualDuration.ValueChanged -= OnManualDurationValueChanged;
                ManualDuration.Value = viewModel.ManualDuration;
                ManualDuration.ValueChanged += OnManualDurationValueChanged;


                // Handlers are attached to both the view model and its Model, which the
                // DocumentModel_PropertyChanged handler watches for FrameRate changes.
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
                viewModel.Model.PropertyChanged += DocumentModel_PropertyChanged;

                triggerDocumentViewModel = viewModel;
            }
        }

        /// <summary>
        /// Reacts to exactly two property names; any other notification is ignored.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            TriggerDocumentViewModel viewModel = sender as TriggerDocumentViewModel;
            if (e.PropertyName == "ManualDuration")
            {
                // The same detach, set and reattach order as in OnPropertyChanged keeps this
                // update from echoing back to the view model.
                ManualDuration.ValueChanged -= OnManualDurationValueChanged;
                ManualDuration.Value = viewModel.ManualDuration;
                ManualDuration.ValueChanged += OnManualDurationValueChanged;
            }
            else if (e.PropertyName == "IsPollingCalendarServer")
            {
                ShowOrHidePollingIcon();
            }
        }

        private TriggerDocumentViewModel triggerDocumentViewModel;

        /// <summary>
        /// When the model's FrameRate changes, ManualDuration is read from the view model again so
        /// the control shows the value as the view model now gives it.
        /// </summary>
        private void DocumentModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FrameRate")
            {
                var viewModel = DataContext as TriggerDocumentViewModel;

                if (viewModel != null)
                {
                    ManualDuration.Value = viewModel.ManualDuration;
                }
            }
        }

        /// <summary>
        /// User edits to the duration control go to the view model's ManualDuration as the new
        /// timecode.
        /// </summary>
        private void OnManualDurationValueChanged(object sender, TimeCodeChangedArgs e)
        {
            TriggerDocumentViewModel viewModel = DataContext as TriggerDocumentViewModel;

            if (viewModel != null)
            {
                viewModel.ManualDuration = e.NewTimeCode;
            }
        }
        private void OnManualSegmentDurationValueChanged(object sender, TimeCodeChangedArgs e)
        {
            TriggerDocumentViewModel viewModel = DataContext as TriggerDocumentViewModel;

            if (viewModel != null)
            {
                viewModel.ManualSegmentDuration = e.NewTimeCode;
            }
        }

        private void OnBreakMaxDurationValueChanged(object sender, TimeCodeChangedArgs e)
        {
            TriggerDocumentViewModel viewModel = DataContext as TriggerDocumentViewModel;

            if (viewModel != null)
            {
                viewModel.BreakMaxDuration = e.NewTimeCode;
            }
        }

        /// <summary>
        /// Clears every clip through the clips view model; with no TriggerDocumentViewModel the
        /// click does nothing.
        /// </summary>
        private void ClearAllClips_Click(object sender, RoutedEventArgs e)
        {
            TriggerDocumentViewModel viewModel = DataContext as TriggerDocumentViewModel;

            if (viewModel != null)
            {
                viewModel.ClipsViewModel.ClearAllClips();
            }
        }

        /// <summary>
        /// Calls SortClipsByCreatedTime with false before switching, and stores IsDisplayingTabular
        /// so DataContextChanged restores the tabular view later. The template is swapped even when
        /// there is no view model.
        /// </summary>
        private void ListView_Click(object sender, RoutedEventArgs e)
        {
            TriggerDocumentViewModel viewModel = DataContext as TriggerDocumentViewModel;

            if (viewModel != null)
            {
                viewModel.ClipsViewModel.SortClipsByCreatedTime(false);
                viewModel.IsDisplayingTabular = true;
            }

            TriggerClips.ContentTemplate = GetDataTemplate(typeof(TabularClipsView), typeof(LogClipsViewModel));
            TriggerClips.SetBinding(ContentControl.ContentProperty, new Binding("ClipsViewModel"));
        }

        /// <summary>
        /// Mirrors ListView_Click: same sort call, but sets the card ClipsView template and clears
        /// IsDisplayingTabular.
        /// </summary>
        private void ClipView_Click(object sender, RoutedEventArgs e)
        {
            TriggerDocumentViewModel viewModel = DataContext as TriggerDocumentViewModel;

            if (viewModel != null)
            {
                viewModel.ClipsViewModel.SortClipsByCreatedTime(false);
                viewModel.IsDisplayingTabular = false;
            }

            TriggerClips.ContentTemplate = GetDataTemplate(typeof(ClipsView), typeof(LogClipsViewModel));
            TriggerClips.SetBinding(ContentControl.ContentProperty, new Binding("ClipsViewModel"));
        }

        /// <summary>
        /// Only a RequestDeactivationArg is handled here, and true reports that a dialog was shown;
        /// any other info returns false after the base call.
        /// </summary>
        protected override bool OnDisplayDialog(object sender, object info)
        {
            base.OnDisplayDialog(sender, info);

            if (info is RequestDeactivationArg)
            {
                RequestDeactivationArg arg = info as RequestDeactivationArg;
                var res = MessageBox.Show(System.Windows.Application.Current.MainWindow, Properties.Resources.ClipCapturingMessage,
                                          Properties.Resources.ClipCapturingCaption, MessageBoxButton.YesNo, MessageBoxImage.Hand);
                // Setting IsChecked to null puts the Activated toggle into its indeterminate state
                // whatever the user answers.
                Activated.IsChecked = null;
                // ForceDeactivation is true only for a Yes answer; No leaves it false.
                arg.ForceDeactivation = res == MessageBoxResult.Yes;

                return true;
            }

            return false;
        }


        /// <summary>
        /// Shows a spinning icon while the view model reports calendar polling, and stops and hides
        /// it otherwise; with no view model nothing changes.
        /// </summary>
        private void ShowOrHidePollingIcon()
        {
            var viewModel = DataContext as TriggerDocumentViewModel;
            if ( viewModel == null)
            {
                return;
            }

            if (viewModel.IsPollingCalendarServer)
            {
               PollingIcon.Visibility = Visibility.Visible;
               // Each cycle turns the icon to 360 degrees in 1.25 seconds. With AccelerationRatio
               // 0.9, the first 1.125 seconds speed up and the last 0.125 seconds run at constant
               // speed, then RepeatBehavior.Forever starts the next cycle.
               DoubleAnimation animation = new DoubleAnimation(360, new Duration(TimeSpan.FromSeconds(1.25)), FillBehavior.Stop);
               animation.AccelerationRatio = 0.9;
               animation.RepeatBehavior = RepeatBehavior.Forever;
               PollingRotation.BeginAnimation(RotateTransform.AngleProperty, animation);
            }
            else
            {
                   // BeginAnimation with null removes the running animation, so the angle goes
                   // back to its base value. Hidden keeps the icon's layout space, so surrounding
                   // controls do not shift.
                   PollingRotation.BeginAnimation(RotateTransform.AngleProperty, null);
                   PollingIcon.Visibility = Visibility.Hidden;
            }
        }
    }
}
