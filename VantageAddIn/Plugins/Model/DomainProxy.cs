/*
 * Exposes the IDomain operations as a client object by passing each call and its arguments
 * unchanged to the Channel of the CustomClientBase base class and returning its result as is.
 * Callers get read-only lookups of catalogs, workflows, labels, variables and media versions,
 * either as full lists or as single items by Guid. The two constructors differ only in where the
 * endpoint configuration file comes from.
 */
using System;

namespace Obratia.Soa.Application.Pipeline.Plugins.Model
{
    using Vocabulary = Obratia.Soa.Vocabulary;

    /// <summary>
    /// WCF client for the Domain service.
    /// </summary>
    class DomainProxy : Application.Pipeline.Wcf.CustomClientBase<Application.Pipeline.VantageSdk.IDomain>, Application.Pipeline.VantageSdk.IDomain
    {
        /// <summary>
        /// The service address is the base address with "Domain" appended directly and no separator
        /// added, so the base address must already end with the separator the path needs; the
        /// configuration path is the default that EndPointConfigProperties derives from the
        /// executing assembly.
        /// </summary>
        public DomainProxy(string baseServiceAddress)
            : base("Domain", baseServiceAddress + "Domain", EndPointConfigProperties.ConfigFilePathFromAssemblyName)
        { }

        /// <summary>
        /// Same endpoint name and address as above, but with a configuration file chosen by the
        /// caller.
        /// </summary>
        public DomainProxy(string baseServiceAddress, string configFilePath)
            : base("Domain", baseServiceAddress + "Domain", configFilePath)
        { }

        #region IDomain Members
        public Application.Pipeline.VantageSdk.FolderType[] GetCatalogs()
        {
            return Channel.GetCatalogs();
        }

        public Application.Pipeline.VantageSdk.FolderType GetCatalog(Guid identifier)
        {
            return Channel.GetCatalog(identifier);
        }

        public Vocabulary.Procedure[] GetWorkflows()
        {
            return Channel.GetWorkflows();
        }

        public Vocabulary.Procedure GetWorkflow(Guid identifier)
        {
            return Channel.GetWorkflow(identifier);
        }

        public Vocabulary.Label GetLabel(Guid identifier)
        {
            return Channel.GetLabel(identifier);
        }

        public Vocabulary.Label[] GetLabels()
        {
            return Channel.GetLabels();
        }

        public Vocabulary.Condition GetVariable(Guid identifier)
        {
            return Channel.GetVariable(identifier);
        }

        public Vocabulary.Condition[] GetVariables()
        {
            return Channel.GetVariables();
        }

        public Vocabulary.Media GetMediaVersion(Guid identifier)
        {
            return Channel.GetMediaVersion(identifier);

        }
        public Vocabulary.Media[] GetMediaVersions()
        {
            return Channel.GetMediaVersions();

        }
        #endregion
    }
}
