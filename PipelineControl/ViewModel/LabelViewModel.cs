#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Obratia.Soa.Vocabulary;

#endregion

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  internal class LabelViewModel : BaseViewModel
  {
    public LabelViewModel(Label label, LabelEditorViewModel labelEditorViewModel)
    {
      this.label = label;
      this.label.PropertyChanged += label_PropertyChanged;
      // Have to introduce this not to prevent a WPF 3.5sp1 hang.
      this.labelEditorViewModel = labelEditorViewModel;
      // A read-only wrapper over the live collection, so the view sees changes but adds and
      // removes go through this view model.
      parameters = new ReadOnlyObservableCollection<Parameter>(this.label.Parameters);
      SubscribeToParameterPropertyChanged();
      this.label.Parameters.CollectionChanged += OnParametersCollectionChanged;
    }

    private void label_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // A change to the parameter list forces a save and a LabelFiles refresh, deferred to the
      // dispatcher so it runs after the current UI event has finished.
      if (e.PropertyName == "Parameters")
      {
        // HACK because dispatching to callers [like TextBox.LostFocus] wasn't helping
        // Deferring seems to be ok, but its another hack because I cannot prove causality.
        System.Windows.Application.Current.MainWindow.Dispatcher.BeginInvoke((ThreadStart) delegate
                                                                               {
                                                                                 labelEditorViewModel.SaveLabel(label, true);
                                                                               });
      }
    }

    public ReadOnlyObservableCollection<Parameter> Parameters
    {
      get { return parameters; }
    }

    public ICommand AddParameter
    {
      get
      {
        if (addParameter == null)
        {
          addParameter = new RelayCommand(p => OnAddParameter());
        }
        return addParameter;
      }
    }

    /// <summary>
    /// Tests to see if the specified parameter can be removed from the label.
    /// </summary>
    /// <param name="parameter">The parameter to test.</param>
    /// <returns></returns>
    public bool OnCanDeleteParameter(Parameter parameter)
    {
      // At least one parameter must always remain.
      return label.Parameters.Count > 1 && label.Parameters.Contains(parameter);
    }

    /// <summary>
    /// Removes the specified parameters from the label.
    /// </summary>
    /// <param name="parameter">The parameter to remove.</param>
    /// <remarks>
    /// We explicitly set the <see cref="Parameter.ValueType"/> to <c>null</c> because the
    /// <see cref="LabelEditorViewModel.SaveLabel"/> method applies special rules
    /// to check whether a label has parameters that have not been properly specified.
    /// <para>We also take care to retain at least one parameter in the label.</para>
    /// </remarks>
    public void OnDeleteParameter(Parameter parameter)
    {
      if (OnCanDeleteParameter(parameter))
      {
        // A null ValueType marks the parameter as invalid, so SaveLabel would drop it even if the
        // removal did not take.
        parameter.ValueType = null;
        label.Parameters.Remove(parameter);
      }
    }

    public static string GenerateUniqueParameterName(Label label)
    {
      int tryParseResult;
      if (label == null)
      {
        throw new ArgumentNullException("label");
      }

      // Find existing parameter names, some might be consistent with this naming scheme (Parameter-NNN)
      Regex p = new Regex("Parameter-\\d+");
      List<string> allNames = (from parameter in label.Parameters select parameter.Name).ToList();
      // Names are matched by substring, so "xParameter-5" also counts; non-numeric leftovers are
      // filtered by TryParse.
      List<string> inThisPattern = (from name in allNames where (name != null) && p.IsMatch(name) select name).ToList();

      // Find the numerical portion of the names.
      List<int> results = (from s in (from s in inThisPattern select s.Replace("Parameter-", string.Empty))
                           where Int32.TryParse(s, out tryParseResult)
                           select s).ToList().ConvertAll(a => Int32.Parse(a));

      // get the greatest number found, assume zero if none are found otherwise use greatest + 1
      int greatestNumber = 0;
      if (results.Count > 0)
      {
        // The next number is one above the greatest found: with Parameter-000 and Parameter-004
        // the result is Parameter-005. With none found the result is Parameter-000.
        greatestNumber = Math.Abs(results.Max()) + 1;
      }
      return string.Format("Parameter-{0}", (greatestNumber).ToString("D3"));
    }

    private void OnAddParameter()
    {
      Parameter p = label.AddParameter(Guid.NewGuid(), typeof (string));
      p.Name = GenerateUniqueParameterName(label);
    }

    private void OnParametersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
      {
        foreach (Parameter p in e.OldItems)
        {
          p.PropertyChanged -= OnParameterPropertyChanged;
        }
      }
      else
      {
        // Any other change resubscribes every parameter; unsubscribing first keeps each handler
        // attached once.
        SubscribeToParameterPropertyChanged();
      }
    }

    private void SubscribeToParameterPropertyChanged()
    {
      foreach (Parameter p in label.Parameters)
      {
        p.PropertyChanged -= OnParameterPropertyChanged;
        p.PropertyChanged += OnParameterPropertyChanged;
      }
    }

    private void OnParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "TypeCode")
      {
        Parameter p = sender as Parameter;
        // A parameter switched to string that still holds a bool value gets an empty string, set
        // later on the dispatcher.
        if (p.ValueType == typeof(string))
        {
          bool m = p.Value != null && p.Value.GetType() == typeof (bool);
          if (m)
          {
            // We shouldn't have to do this, but in some cases we end up with an object for the value which will not serialize nicely.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart) delegate { p.Value = string.Empty; }, DispatcherPriority.Normal);
          }
        }
      }
    }

    private readonly Label label;
    private readonly ReadOnlyObservableCollection<Parameter> parameters;

    private ICommand addParameter;
    private LabelEditorViewModel labelEditorViewModel;
  }
}
