namespace Obratia.Soa.Application.Pipeline.Plugins.AgilitySdk
{
    using System;
    using System.ServiceModel;
    using Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk;
    using Obratia.Soa.Application.Pipeline.Wcf;

    /// <summary>
    /// Agility SDK Client class implemented using WCF client proxies
    /// </summary>
    public class WcfAgilitySdkClient : IAgilitySdkClient
    {
        /// <summary>
        /// Web service default port value.
        /// </summary>
        private const uint DEFAULTPORT = 80;

        /// <summary>
        /// Class singleton instance.
        /// </summary>
        private static readonly WcfAgilitySdkClient instance = new WcfAgilitySdkClient();

        /// <summary>
        /// Machine Host to connect.
        /// </summary>
        private string host = string.Empty;

        /// <summary>
        /// Host port to connect.
        /// </summary>
        private uint port = DEFAULTPORT;

        /// <summary>
        /// Initializes a new instance of the <see cref="WcfAgilitySdkClient"/> class.
        /// </summary>
        private WcfAgilitySdkClient()
        {
        }

        /// <summary>
        /// Gets the singleton instance of the class.
        /// </summary>
        public static WcfAgilitySdkClient Instance
        {
            // Every Profile and ProfileSpace model is built on this one instance, so Initialize
            // changes the host and port for all of them.
            get { return WcfAgilitySdkClient.instance; }
        }

        /// <summary>
        /// Gets the SDK url.
        /// </summary>
        public string SdkUrl
        {
            get
            {
                return "http://" + this.host + ":" + this.port + "/";
            }
        }

        /// <summary>
        /// Initializes the SDK Client using the default port to connect
        /// </summary>
        /// <param name="host">IP or Hostname of the machine to connect</param>
        public void Initialize(string host)
        {
            // Uses port 80, which is the same default as the Port parameter in DefaultParameters.
            this.Initialize(host, WcfAgilitySdkClient.DEFAULTPORT);
        }

        /// <summary>
        /// Initializes the SDK Client with the specified host and port
        /// </summary>
        /// <param name="host">Ip or Hostname of the machine to connecto to</param>
        /// <param name="port">Port of the host to connect</param>
        public void Initialize(string host, uint port)
        {
            // No validation is done. Each call below builds a new proxy from SdkUrl, so new values
            // take effect on the next call.
            this.host = host;
            this.port = port;
        }

        /// <summary>
        /// Invokes Get Profile Summary List By Type SDK operation
        /// </summary>
        /// <param name="profileType">A type of profile summary</param>
        /// <returns> profileTypes</returns>
        public ProfileSummary[] GetProfileSummaryListByType(string profileType)
        {
            AgilitySoapApiClientProxy agilitySoapAPIProxy = null;
            ProfileSummary[] profileTypes = null;

            try
            {
                // A new proxy is built per call, so the URL is read at call time.
                agilitySoapAPIProxy = new AgilitySoapApiClientProxy(this.SdkUrl);
                profileTypes = agilitySoapAPIProxy.GetProfileSummaryListByType(profileType);

                // Close is reached only when the call returns. If the call throws, Close is
                // skipped and the exception propagates after the finally block.
                agilitySoapAPIProxy.Close();
            }
            finally
            {
                if (agilitySoapAPIProxy != null)
                {
                    // Abort runs on every exit path, including after a successful Close, so a call
                    // that throws still ends with the proxy aborted.
                    agilitySoapAPIProxy.Abort();
                }
            }

            // Whatever the service returned is passed through unchanged, including null.
            return profileTypes;
        }

        /// <summary>
        /// Invokes Submit Basic Job SDK operation
        /// </summary>
        /// <param name="job">A SDK Job information</param>
        /// <returns> JobSubmitStatus[]</returns>
        public JobSubmitStatus[] SubmitBasicJob(BasicJob job)
        {
            AgilitySoapApiClientProxy agilitySoapAPIProxy = null;
            JobSubmitStatus[] jobSubmitStatus = null;

            try
            {
                // AgilityAddIn.PublishEvent calls this and wraps any exception thrown here in a
                // PublishEventException.
                agilitySoapAPIProxy = new AgilitySoapApiClientProxy(this.SdkUrl);
                jobSubmitStatus = agilitySoapAPIProxy.SubmitBasicJob(job);

                // Close is skipped when the call throws, and Abort in the finally block still
                // runs.
                agilitySoapAPIProxy.Close();
            }
            finally
            {
                if (agilitySoapAPIProxy != null)
                {
                    // Abort runs on every exit path, whether the call and Close succeeded or
                    // threw.
                    agilitySoapAPIProxy.Abort();
                }
            }

            return jobSubmitStatus;
        }

        /// <summary>
        /// Invokes Get Profile List SDK operation
        /// </summary>
        /// <returns> ProfileSpace[]</returns>
        public ProfileSpace[] GetProfileSpaceList()
        {
            AgilitySoapApiClientProxy agilitySoapAPIProxy = null;
            ProfileSpace[] profileSpaces = null;

            try
            {
                // In this method only Abort is called, and it runs on every exit path.
                agilitySoapAPIProxy = new AgilitySoapApiClientProxy(this.SdkUrl);
                profileSpaces = agilitySoapAPIProxy.GetProfileSpaceList();
            }
            finally
            {
                if (agilitySoapAPIProxy != null)
                {
                    agilitySoapAPIProxy.Abort();
                }
            }

            return profileSpaces;
        }

        /// <summary>
        /// Invokes Get Profile Summary List By Space SDK operation
        /// </summary>
        /// <param name="type">A type of profile summary</param>
        /// <param name="profileSpace">A profile space summary</param>
        /// <returns> profileTypes</returns>
        public ProfileSummary[] GetProfileSummaryListBySpace(string type, string profileSpace)
        {
            AgilitySoapApiClientProxy agilitySoapAPIProxy = null;
            ProfileSummary[] profileTypes = null;

            try
            {
                // As in GetProfileSpaceList, only Abort is called, and it runs on every exit path.
                agilitySoapAPIProxy = new AgilitySoapApiClientProxy(this.SdkUrl);

                profileTypes = agilitySoapAPIProxy.GetProfileSummaryListBySpace(type, profileSpace);
            }
            finally
            {
                if (agilitySoapAPIProxy != null)
                {
                    agilitySoapAPIProxy.Abort();
                }
            }

            return profileTypes;
        }
    }

    #region AgilitySoapApiClientProxy
    /// <summary>
    /// Configuration Info
    /// </summary>
    internal static class EndpointConfiguration
    {
        /// <summary>
        /// Access path of configuration file
        /// </summary>
        static string configFilePath;

        /// <summary>
        /// Initializes static members of the <see cref="EndpointConfiguration"/> class.
        /// </summary>
        static EndpointConfiguration()
        {
        }

        /// <summary>
        /// Gets the ConfigFilePath property
        /// </summary>
        public static string ConfigFilePath
        {
            get
            {
                // The path is computed once and cached for the life of the process.
                // GetExecutingAssembly is the assembly holding this code. For example,
                // C:\AddIns\Agility.dll gives C:\AddIns\Agility.dll.config.
                if (String.IsNullOrEmpty(configFilePath))
                {
                    string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    string dirName = System.IO.Path.GetDirectoryName(path);
                    string exeFileName = System.IO.Path.GetFileNameWithoutExtension(path);
                    configFilePath = System.IO.Path.Combine(dirName, exeFileName + ".dll.config");
                }

                return configFilePath;
            }
        }
    }

    /// <summary>
    /// Proxy wrapper for the WCF client proxy
    /// </summary>
    internal class AgilitySoapApiClientProxy : Obratia.Soa.Application.Pipeline.Wcf.CustomClientBase<AgilitySoapAPISoap>, AgilitySoapAPISoap
    {
        /// <summary>
        ///  Constructor of AgilitySoapApiClientProxy.
        /// </summary>
        /// <param name="baseServiceAddress">the service adress</param>
        public AgilitySoapApiClientProxy(string baseServiceAddress)
            : base("AgilitySoapAPISoap", baseServiceAddress + "AgilitySoap/AgilitySoapAPI.asmx", EndpointConfiguration.ConfigFilePath)
        {
        }

        #region AgilitySoapAPISoap Members
        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        /// <returns>JobDetail</returns>
        public JobDetail GetJobDetail(int jobId)
        {
            // Every member of this proxy forwards to the channel built for the
            // "AgilitySoapAPISoap" endpoint in the add-in's configuration file, at the base
            // address plus "AgilitySoap/AgilitySoapAPI.asmx". Faults and communication exceptions
            // reach the caller unchanged.
            return base.Channel.GetJobDetail(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        /// <returns>JobDetail</returns>
        public JobDetail GetJobDetailWithAccounting(int jobId)
        {
            return base.Channel.GetJobDetailWithAccounting(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        /// <returns>Job xml</returns>
        public string GetJobXml(int jobId)
        {
            return base.Channel.GetJobXml(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        /// <returns>JobDetail</returns>
        public JobSummary GetJobSummary(int jobId)
        {
            return base.Channel.GetJobSummary(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>JobDetail</returns>
        public JobList GetJobList()
        {
            return base.Channel.GetJobList();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="timestamp">The time stamp</param>
        /// <returns>JobDetail</returns>
        public JobList GetJobListSince(double timestamp)
        {
            return base.Channel.GetJobListSince(timestamp);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        /// <returns>JobDetail</returns>
        public JobNotificationList GetJobNotificationList(int jobId)
        {
            return base.Channel.GetJobNotificationList(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        public void StopJob(int jobId)
        {
            base.Channel.StopJob(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        public void DeleteJob(int jobId)
        {
            base.Channel.DeleteJob(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        public void RescheduleJob(int jobId)
        {
            base.Channel.RescheduleJob(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        public void RetryJob(int jobId)
        {
            base.Channel.RetryJob(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        /// <param name="priority">Job priority</param>
        public void SetJobPriority(int jobId, int priority)
        {
            base.Channel.SetJobPriority(jobId, priority);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>TimedJob list</returns>
        public TimedJob[] GetTimedJobList()
        {
            return base.Channel.GetTimedJobList();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        /// <returns>Timed Job</returns>
        public TimedJob GetTimedJob(int jobId)
        {
            return base.Channel.GetTimedJob(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        public void DeleteTimedJob(int jobId)
        {
            base.Channel.DeleteTimedJob(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        public void PauseTimedJob(int jobId)
        {
            base.Channel.PauseTimedJob(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        public void ResumeTimedJob(int jobId)
        {
            base.Channel.ResumeTimedJob(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="host">Host machine to connect</param>
        /// <param name="port">Host port</param>
        public void StartLiveCapture(string host, int port)
        {
            base.Channel.StartLiveCapture(host, port);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="host">Host machine to connect</param>
        /// <param name="port">Host port</param>
        public void StopLiveCapture(string host, int port)
        {
            base.Channel.StopLiveCapture(host, port);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="xml">Xml with all information about the job</param>
        /// <param name="parmXML">Xml with all information about the param</param>
        /// <returns>JobSubmitStatus array</returns>
        public JobSubmitStatus[] Submit(string xml, string parmXML)
        {
            // Both XML strings are passed to the service exactly as given, with no checking on
            // this side.
            return base.Channel.Submit(xml, parmXML);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="basicJob">A Agility basic job info</param>
        /// <returns>JobSubmitStatus array</returns>
        public JobSubmitStatus[] SubmitBasicJob(BasicJob basicJob)
        {
            // Used by WcfAgilitySdkClient.SubmitBasicJob. PublishEvent reads only the
            // ExceptionText of the first returned entry.
            return base.Channel.SubmitBasicJob(basicJob);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="adi">VOD package spec info</param>
        /// <param name="inputFiles">The input files data</param>
        /// <returns>JobSubmitStatus</returns>
        public JobSubmitStatus VodSubmit(VodPackageSpec adi, InputFileSpec[] inputFiles)
        {
            return base.Channel.VodSubmit(adi, inputFiles);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="request">The request with required data</param>
        /// <returns>PackageSubmitResponse</returns>
        public PackageSubmitResponse PackageSubmit(PackageSubmitRequest request)
        {
            return base.Channel.PackageSubmit(request);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="xml">The xml with the required information for the command</param>
        /// <param name="parmXML">The parameter xml with the required information for the command</param>
        /// <param name="loop">The specified loop</param>
        /// <returns>Return string</returns>
        public string Translate(string xml, string parmXML, bool loop)
        {
            return base.Channel.Translate(xml, parmXML, loop);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="type">The profile type</param>
        /// <param name="name">The profile name</param>
        /// <returns>Command result</returns>
        public string GetProfile(string type, string name)
        {
            return base.Channel.GetProfile(type, name);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>ProfileType array</returns>
        public ProfileType[] GetProfileTypeList()
        {
            return base.Channel.GetProfileTypeList();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="type">The profile type</param>
        /// <returns>ProfileSummary array</returns>
        public ProfileSummary[] GetProfileSummaryListByType(string type)
        {
            // Used by WcfAgilitySdkClient.GetProfileSummaryListByType. The returned summaries can
            // then be wrapped in Profile models.
            return base.Channel.GetProfileSummaryListByType(type);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>ProfileSummary array</returns>
        public ProfileSummary[] GetProfileSummaryList()
        {
            return base.Channel.GetProfileSummaryList();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>ProfileSpace array</returns>
        public ProfileSpace[] GetProfileSpaceList()
        {
            // Used by WcfAgilitySdkClient.GetProfileSpaceList. The returned spaces can then be
            // wrapped in ProfileSpace models.
            return base.Channel.GetProfileSpaceList();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="type">The profile type</param>
        /// <param name="profileSpace">The profile space</param>
        /// <returns>ProfileSummary array</returns>
        public ProfileSummary[] GetProfileSummaryListBySpace(string type, string profileSpace)
        {
            // Used by WcfAgilitySdkClient.GetProfileSummaryListBySpace, which passes both
            // arguments through unchanged.
            return base.Channel.GetProfileSummaryListBySpace(type, profileSpace);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="type">The profile type</param>
        /// <param name="name">The profile name</param>
        /// <param name="profileSpace">The profile space</param>
        /// <returns>The Profile xml</returns>
        public string GetProfileBySpace(string type, string name, string profileSpace)
        {
            return base.Channel.GetProfileBySpace(type, name, profileSpace);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        public void LoadConfiguration()
        {
            base.Channel.LoadConfiguration();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>Settings array</returns>
        public Setting[] GetSettings()
        {
            return base.Channel.GetSettings();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="names">The settings names</param>
        /// <returns>Settings array</returns>
        public Setting[] GetSettingsByName(string[] names)
        {
            return base.Channel.GetSettingsByName(names);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="name">The setting</param>
        /// <returns>Settings array</returns>
        public string GetSettingByName(string name)
        {
            return base.Channel.GetSettingByName(name);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>NodeInfo array</returns>
        public NodeInfo[] GetNodeInfoList()
        {
            return base.Channel.GetNodeInfoList();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="id">Node info Id</param>
        /// <returns>NodeInfo</returns>
        public NodeInfo GetNodeInfoByID(int id)
        {
            return base.Channel.GetNodeInfoByID(id);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="id">Node info Id</param>
        /// <returns>NodeInfo</returns>
        public NodeInfo GetNodeDetailByID(int id)
        {
            return base.Channel.GetNodeDetailByID(id);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="id">Node info Id</param>
        /// <returns>NodeInfo load</returns>
        public int GetNodeLoad(int id)
        {
            return base.Channel.GetNodeLoad(id);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="fileName">The file name</param>
        /// <returns>NodeInfo load</returns>
        public int AnalyzeMedia(string fileName)
        {
            return base.Channel.AnalyzeMedia(fileName);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="jobId">The job id</param>
        /// <returns>Media attributes xml</returns>
        public string GetMediaAttributes(int jobId)
        {
            return base.Channel.GetMediaAttributes(jobId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>AppUser list</returns>
        public AppUser[] GetUserList()
        {
            return base.Channel.GetUserList();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="userName">The user name</param>
        /// <returns>AppUser</returns>
        public AppUser GetUser(string userName)
        {
            return base.Channel.GetUser(userName);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="id">The user Id</param>
        /// <returns>AppUser</returns>
        public AppUser GetUserById(int id)
        {
            return base.Channel.GetUserById(id);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="userName">The user name</param>
        /// <param name="password">The user name password</param>
        /// <returns>AppUser</returns>
        public AppUser GetUserByLogin(string userName, string password)
        {
            // The user name and password are passed to the service as plain arguments of the call.
            return base.Channel.GetUserByLogin(userName, password);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="user">The user</param>
        /// <returns>AppUser</returns>
        public int CreateUser(AppUser user)
        {
            return base.Channel.CreateUser(user);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="user">The user</param>
        public void UpdateUser(AppUser user)
        {
            base.Channel.UpdateUser(user);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="userName">The user name</param>
        /// <param name="password">The user name password</param>
        public void UpdateUserPassword(string userName, string password)
        {
            base.Channel.UpdateUserPassword(userName, password);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="userName">The user name</param>
        public void DeleteUser(string userName)
        {
            base.Channel.DeleteUser(userName);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>Role list</returns>
        public Role[] GetRoleList()
        {
            return base.Channel.GetRoleList();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="roleName">The role name</param>
        /// <returns>Role</returns>
        public Role GetRole(string roleName)
        {
            return base.Channel.GetRole(roleName);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="roleName">The role name</param>
        /// <returns>AppUser list</returns>
        public AppUser[] GetRoleUsers(string roleName)
        {
            return base.Channel.GetRoleUsers(roleName);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="id">The role Id</param>
        /// <returns>Role</returns>
        public Role GetRoleById(int id)
        {
            return base.Channel.GetRoleById(id);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="role">The role</param>
        /// <returns>AppUser list</returns>
        public int CreateRole(Role role)
        {
            return base.Channel.CreateRole(role);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="role">The role</param>
        public void UpdateRole(Role role)
        {
            base.Channel.UpdateRole(role);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="name">The role name</param>
        public void DeleteRole(string name)
        {
            base.Channel.DeleteRole(name);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>Permission list</returns>
        public Permission[] GetPermissionList()
        {
            return base.Channel.GetPermissionList();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="permissionName">The permission name</param>
        /// <returns>Permission</returns>
        public Permission GetPermission(string permissionName)
        {
            return base.Channel.GetPermission(permissionName);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="id">The permission Id</param>
        /// <returns>Role</returns>
        public Permission GetPermissionById(int id)
        {
            return base.Channel.GetPermissionById(id);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>TaskStream array</returns>
        public TaskStream[] GetActiveStreams()
        {
            return base.Channel.GetActiveStreams();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <param name="taskId">The task Id</param>
        /// <returns>Status detail xml</returns>
        public string GetTaskStatusDetail(int taskId)
        {
            return base.Channel.GetTaskStatusDetail(taskId);
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>The version</returns>
        public string GetVersion()
        {
            return base.Channel.GetVersion();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>LicenseList</returns>
        public LicenseList GetLicenseList()
        {
            return base.Channel.GetLicenseList();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>The license xml</returns>
        public string GetLicenseXml()
        {
            return base.Channel.GetLicenseXml();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>UserDefinedMetaData list</returns>
        public UserDefinedMetaData[] GetUserDefinedMetaData()
        {
            return base.Channel.GetUserDefinedMetaData();
        }

        /// <summary>
        /// Exception can occur on WebService level
        /// </summary>
        /// <returns>IpCapture list</returns>
        public IpCapture[] GetActiveIpCaptureList()
        {
            return base.Channel.GetActiveIpCaptureList();
        }
        #endregion
    }
    #endregion
}
