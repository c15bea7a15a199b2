/*
 * Opens a given configuration file, picks the client endpoint for a ServiceEndpoint's contract
 * from that file's service model section, and fills the ServiceEndpoint from that entry.
 * ApplyConfiguration does the lookup and sets the address and behaviours itself, passing binding
 * creation to CreateBinding, which reads the bindings section of the same file. A binding or
 * address already set on the endpoint is kept, and behaviours are appended to those it has.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;

namespace NorsaRex.WCF.Configuration
{
    /// <summary>
    /// Reads a client endpoint (binding, address, behaviours) from a configuration file other
    /// than the application's own.
    /// </summary>
    public static class CustomChannelFactoryHelper
    {
        public static void ApplyConfiguration(string configFileName, ServiceEndpoint endpoint, string endpointConfigurationName)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = configFileName };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            var serviceModel = ServiceModelSectionGroup.GetSectionGroup(config);

            ChannelEndpointElement selected = null;
            foreach (ChannelEndpointElement element in serviceModel.Client.Endpoints)
            {
                // The first entry whose contract matches wins; a null or empty
                // endpointConfigurationName accepts any name, so with two entries for one contract
                // the earlier one in the file is used.
                if (element.Contract == endpoint.Contract.ConfigurationName &&
                    (string.IsNullOrEmpty(endpointConfigurationName) || element.Name == endpointConfigurationName))
                {
                    selected = element;
                    break;
                }
            }

            if (selected == null)
            {
                throw new InvalidOperationException(string.Format("No endpoint named '{0}' for contract '{1}' in {2}.",
                    endpointConfigurationName, endpoint.Contract.ConfigurationName, configFileName));
            }

            // Only a missing binding or address is taken from the file, so values set in code
            // before the call take precedence.
            if (endpoint.Binding == null)
            {
                endpoint.Binding = CreateBinding(selected.Binding, selected.BindingConfiguration, serviceModel);
            }

            if (endpoint.Address == null)
            {
                endpoint.Address = new EndpointAddress(selected.Address);
            }

            if (!string.IsNullOrEmpty(selected.BehaviorConfiguration))
            {
                foreach (BehaviorExtensionElement behaviorElement in serviceModel.Behaviors.EndpointBehaviors[selected.BehaviorConfiguration])
                {
                    // CreateBehavior is protected internal on the configuration element.
                    MethodInfo create = behaviorElement.GetType().GetMethod("CreateBehavior", BindingFlags.Instance | BindingFlags.NonPublic);
                    endpoint.Behaviors.Add((IEndpointBehavior)create.Invoke(behaviorElement, null));
                }
            }
        }

        private static Binding CreateBinding(string bindingName, string bindingConfiguration, ServiceModelSectionGroup serviceModel)
        {
            BindingCollectionElement bindings = serviceModel.Bindings[bindingName];
            Binding binding = (Binding)Activator.CreateInstance(bindings.BindingType);
            // The binding starts with the defaults of its type; only a configured binding whose
            // name equals bindingConfiguration changes it, and with no match the defaults stay.
            foreach (IBindingConfigurationElement element in bindings.ConfiguredBindings)
            {
                if (element.Name == bindingConfiguration)
                {
                    element.ApplyConfiguration(binding);
                }
            }
            return binding;
        }
    }
}
