namespace Obratia.Soa.Application.Pipeline.Plugins
{
    using System;

    /// <summary>
    /// Parameter IDs for this add-in.
    /// </summary>
    internal static class ParameterIDs
    {
        /// <summary>
        /// Job File Parameter ID.
        /// </summary>
        public static readonly Guid JobFilePath = new Guid("0C0E9628-6ACA-4bf7-992A-5CA4DB0616C5");

        /// <summary>
        /// Host Parameter ID.
        /// </summary>
        public static readonly Guid Host = new Guid("C9AD692B-3569-4392-9C75-6F86BF769D6F");

        /// <summary>
        /// Port Parameter ID.
        /// </summary>
        public static readonly Guid Port = new Guid("B80794D7-B310-47e7-88CF-F489B19F5D03");

        /// <summary>
        /// Selected profile name Parameter ID.
        /// </summary>
        public static readonly Guid SelectedProfileName = new Guid("15D62DC4-EA57-48dc-A2BE-0BE6E514FBB3");

        /// <summary>
        /// Selected profile space Parameter ID.
        /// </summary>
        public static readonly Guid SelectedProfileSpace = new Guid("E742795F-DE19-4ed5-9B6D-5C9518DF911C");

        /// <summary>
        /// Was Connected to a windows domain Parameter ID.
        /// </summary>
        public static readonly Guid WasConnectedToDomain = new Guid("E4DA1114-FCF9-4439-9033-FFE65F86BFA6");
    }
}
