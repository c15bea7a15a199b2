#pragma warning disable 1591

namespace Obratia.Soa.Vocabulary
{
    using System;

    /// <summary>
    /// Fixed identifiers for domain settings and their parameters. Code that stores or looks up
    /// these settings depends on the values, so changing one breaks the link to data saved under
    /// the old one.
    /// </summary>
    public sealed class DomainSettingIdentifiers
    {
        #region Domain email server unique identifiers ...

        /// <summary>
        /// Domain administrator email address setting unique identifier.
        /// </summary>
        public static Guid DomainAdminEmailAddress = new Guid("E98D9B7C-625D-4a02-AF7E-588FEAAA8C86");

        /// <summary>
        /// Domain administrator email address parameter unique identifier.
        /// </summary>
        public static Guid DomainAdminEmailAddressParameter = DomainAdminEmailAddress;

        /// <summary>
        /// Domain email server setting unique identifier.
        /// </summary>
        public static Guid DomainEmailServer = new Guid("FFFD58D0-5EAA-46c0-9663-DD29127C5DAB");

        /// <summary>
        /// Domain email serer hostname parameter unique identifier.
        /// </summary>
        public static Guid DomainEmailServerHostnameParameter = new Guid("f5588a12-4282-4c36-a3b5-bac6201060ca");

        /// <summary>
        /// Domain email serer port parameter unique identifier.
        /// </summary>
        public static Guid DomainEmailServerPortParameter = new Guid("dd5ed380-b0fb-44bd-ad9a-5bb9d606ed1c");

        /// <summary>
        /// Domain email ssl parameter unique identifier.
        /// </summary>
        public static Guid DomainEmailServerSSLParameter = new Guid("3DE7EF40-1DD2-43de-8B6E-D70CE01DD273");

        /// <summary>
        /// Domain authentication setting unique identifier.
        /// </summary>
        public static Guid DomainEmailAuthentication = new Guid("FEA9F225-8571-4ac5-8367-8C2CB1FF8A16");

        /// <summary>
        /// Domain email server authentication username parameter unique identifier.
        /// </summary>
        public static Guid DomainEmailServerAuthenticationUsernameParameter = new Guid("f04f1caf-64e3-49bc-89ab-fa5dc03bb476");

        /// <summary>
        /// Domain email server authentication password parameter unique identifier.
        /// </summary>
        public static Guid DomainEmailServerAuthenticationPasswordParameter = new Guid("3b116583-810c-408a-b6bf-d65b55011ae1");

        #endregion

        #region Domain administration information unique identifiers ...

        /// <summary>
        /// Domain administrator phone number setting unique identifier.
        /// </summary>
        public static Guid DomainAdminPhoneNumber = new Guid("5F06A7BC-C984-46ae-8CC5-80EFF205B757");

        #endregion

        #region Domain remote share information unique identifiers...
    	        
        /// <summary>
        /// Domain Remote Share authentication setting unique identifier.
        /// </summary>
        public static Guid DomainRemoteShareAuthentication = new Guid("20E45957-D391-4958-AD2F-9A2CDC6045AA");

        /// <summary>
        /// Domain Remote Share authentication username parameter unique identifier.
        /// </summary>
        public static Guid DomainRemoteShareAuthenticationUsernameParameter = new Guid("f04f1caf-64e3-49bc-89ab-fa5dc03bb476");

        /// <summary>
        /// Domain Remote Share authentication password parameter unique identifier.
        /// </summary>
        public static Guid DomainRemoteShareAuthenticationPasswordParameter = new Guid("3b116583-810c-408a-b6bf-d65b55011ae1");

        /// <summary>
        /// Domain Remote Share authentication path parameter unique identifier.
        /// </summary>
        public static Guid DomainRemoteShareAuthenticationPath = new Guid("6D59769C-206E-4816-B0C1-409BDBF66720");


        #endregion
    }
}

#pragma warning restore 1591
