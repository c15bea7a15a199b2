/*
 * Exposes the variables of one workflow for the variables list. Replacing the workflow raises a
 * change for Variables, so a bound list re-reads from the new workflow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obratia.Soa.Application.Pipeline.Plugins.Model;
using Obratia.Soa.Vocabulary;
namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
    using Obratia.Soa.Application.Pipeline.Vocabulary;

    public class VariablesViewModel : AddInViewModelBase
    {
        private Workflow workflow;
        private ObservableCollection<Variable> variables = new ObservableCollection<Variable>();
        private String sdkMessage = String.Empty;

        public VariablesViewModel(Publish settings, Workflow workflow)
            : base(settings, null)
        {
            this.Workflow = workflow;
        }

        public Workflow Workflow
        {
            get
            {
                return this.workflow;
            }
            set
            {
                // Notifies "Variables", not "Workflow", because the bound list is what follows the
                // workflow.
                if (this.workflow != value)
                {
                    this.workflow = value;
                    OnPropertyChanged("Variables");
                }
            }
        }
        public IEnumerable<Variable> Variables
        {
            get
            {
                // Read straight from the current workflow each time, so Workflow must be non-null
                // while this is bound.
                return this.workflow.Variables;
            }
        }
    }
}
