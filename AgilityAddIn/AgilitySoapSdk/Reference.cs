using System.ComponentModel;
using System.ServiceModel;
using System.Xml;
using System.Xml.Serialization;

namespace Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [MessageContractAttribute(WrapperName="PackageSubmit", WrapperNamespace="http://lorbetix.com/agility/api", IsWrapped=true)]
    public class PackageSubmitRequest {
        
        [MessageBodyMemberAttribute(Namespace="http://lorbetix.com/agility/api", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public MultiPackageSpec multiPackage;
        
        public PackageSubmitRequest() {
        }
        
        public PackageSubmitRequest(MultiPackageSpec multiPackage) {
            this.multiPackage = multiPackage;
        }

    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [MessageContractAttribute(WrapperName="PackageSubmitResponse", WrapperNamespace="http://lorbetix.com/agility/api", IsWrapped=true)]
    public class PackageSubmitResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://lorbetix.com/agility/api", Order=0)]
        public JobSubmitStatus[] PackageSubmitResult;
        
        public PackageSubmitResponse() {
        }
        
        public PackageSubmitResponse(JobSubmitStatus[] PackageSubmitResult) {
            this.PackageSubmitResult = PackageSubmitResult;
        }
    }
}

namespace Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class AgilitySoapAPISoapClient : System.ServiceModel.ClientBase<Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.AgilitySoapAPISoap>, Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.AgilitySoapAPISoap {
        
        public AgilitySoapAPISoapClient() {
        }
        
        public AgilitySoapAPISoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AgilitySoapAPISoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AgilitySoapAPISoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AgilitySoapAPISoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.JobDetail GetJobDetail(int jobId) {
            return base.Channel.GetJobDetail(jobId);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.JobDetail GetJobDetailWithAccounting(int jobId) {
            return base.Channel.GetJobDetailWithAccounting(jobId);
        }
        
        public string GetJobXml(int jobId) {
            return base.Channel.GetJobXml(jobId);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.JobSummary GetJobSummary(int jobId) {
            return base.Channel.GetJobSummary(jobId);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.JobList GetJobList() {
            return base.Channel.GetJobList();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.JobList GetJobListSince(double timestamp) {
            return base.Channel.GetJobListSince(timestamp);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.JobNotificationList GetJobNotificationList(int jobId) {
            return base.Channel.GetJobNotificationList(jobId);
        }

        public void StopJob(int jobId) {
            base.Channel.StopJob(jobId);
        }
        
        public void DeleteJob(int jobId) {
            base.Channel.DeleteJob(jobId);
        }
        
        public void RescheduleJob(int jobId) {
            base.Channel.RescheduleJob(jobId);
        }
        
        public void RetryJob(int jobId) {
            base.Channel.RetryJob(jobId);
        }
        
        public void SetJobPriority(int jobId, int priority) {
            base.Channel.SetJobPriority(jobId, priority);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.TimedJob[] GetTimedJobList() {
            return base.Channel.GetTimedJobList();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.TimedJob GetTimedJob(int jobId) {
            return base.Channel.GetTimedJob(jobId);
        }
        
        public void DeleteTimedJob(int jobId) {
            base.Channel.DeleteTimedJob(jobId);
        }
        
        public void PauseTimedJob(int jobId) {
            base.Channel.PauseTimedJob(jobId);
        }
        
        public void ResumeTimedJob(int jobId) {
            base.Channel.ResumeTimedJob(jobId);
        }
        
        public void StartLiveCapture(string host, int port) {
            base.Channel.StartLiveCapture(host, port);
        }
        
        public void StopLiveCapture(string host, int port) {
            base.Channel.StopLiveCapture(host, port);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.JobSubmitStatus[] Submit(string xml, string parmXML) {
            return base.Channel.Submit(xml, parmXML);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.JobSubmitStatus[] SubmitBasicJob(Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.BasicJob basicJob) {
            return base.Channel.SubmitBasicJob(basicJob);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.JobSubmitStatus VodSubmit(Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.VodPackageSpec adi, Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.InputFileSpec[] inputFiles) {
            return base.Channel.VodSubmit(adi, inputFiles);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.PackageSubmitResponse Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.AgilitySoapAPISoap.PackageSubmit(Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.PackageSubmitRequest request) {
            return base.Channel.PackageSubmit(request);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.JobSubmitStatus[] PackageSubmit(Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.MultiPackageSpec multiPackage) {
            Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.PackageSubmitRequest inValue = new Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.PackageSubmitRequest();
            inValue.multiPackage = multiPackage;
            Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.PackageSubmitResponse retVal = ((Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.AgilitySoapAPISoap)(this)).PackageSubmit(inValue);
            return retVal.PackageSubmitResult;
        }
        
        public string Translate(string xml, string parmXML, bool loop) {
            return base.Channel.Translate(xml, parmXML, loop);
        }
        
        public string GetProfile(string type, string name) {
            return base.Channel.GetProfile(type, name);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.ProfileType[] GetProfileTypeList() {
            return base.Channel.GetProfileTypeList();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.ProfileSummary[] GetProfileSummaryListByType(string type) {
            return base.Channel.GetProfileSummaryListByType(type);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.ProfileSummary[] GetProfileSummaryList() {
            return base.Channel.GetProfileSummaryList();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.ProfileSpace[] GetProfileSpaceList() {
            return base.Channel.GetProfileSpaceList();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.ProfileSummary[] GetProfileSummaryListBySpace(string type, string profileSpace) {
            return base.Channel.GetProfileSummaryListBySpace(type, profileSpace);
        }
        
        public string GetProfileBySpace(string type, string name, string profileSpace) {
            return base.Channel.GetProfileBySpace(type, name, profileSpace);
        }
        
        public void LoadConfiguration() {
            base.Channel.LoadConfiguration();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.Setting[] GetSettings() {
            return base.Channel.GetSettings();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.Setting[] GetSettingsByName(string[] names) {
            return base.Channel.GetSettingsByName(names);
        }
        
        public string GetSettingByName(string name) {
            return base.Channel.GetSettingByName(name);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.NodeInfo[] GetNodeInfoList() {
            return base.Channel.GetNodeInfoList();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.NodeInfo GetNodeInfoByID(int id) {
            return base.Channel.GetNodeInfoByID(id);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.NodeInfo GetNodeDetailByID(int id) {
            return base.Channel.GetNodeDetailByID(id);
        }
        
        public int GetNodeLoad(int id) {
            return base.Channel.GetNodeLoad(id);
        }
        
        public int AnalyzeMedia(string fileName) {
            return base.Channel.AnalyzeMedia(fileName);
        }
        
        public string GetMediaAttributes(int jobId) {
            return base.Channel.GetMediaAttributes(jobId);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.AppUser[] GetUserList() {
            return base.Channel.GetUserList();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.AppUser GetUser(string userName) {
            return base.Channel.GetUser(userName);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.AppUser GetUserById(int id) {
            return base.Channel.GetUserById(id);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.AppUser GetUserByLogin(string userName, string password) {
            return base.Channel.GetUserByLogin(userName, password);
        }
        
        public int CreateUser(Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.AppUser user) {
            return base.Channel.CreateUser(user);
        }
        
        public void UpdateUser(Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.AppUser user) {
            base.Channel.UpdateUser(user);
        }
        
        public void UpdateUserPassword(string userName, string password) {
            base.Channel.UpdateUserPassword(userName, password);
        }
        
        public void DeleteUser(string userName) {
            base.Channel.DeleteUser(userName);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.Role[] GetRoleList() {
            return base.Channel.GetRoleList();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.Role GetRole(string roleName) {
            return base.Channel.GetRole(roleName);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.AppUser[] GetRoleUsers(string roleName) {
            return base.Channel.GetRoleUsers(roleName);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.Role GetRoleById(int id) {
            return base.Channel.GetRoleById(id);
        }
        
        public int CreateRole(Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.Role role) {
            return base.Channel.CreateRole(role);
        }
        
        public void UpdateRole(Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.Role role) {
            base.Channel.UpdateRole(role);
        }
        
        public void DeleteRole(string name) {
            base.Channel.DeleteRole(name);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.Permission[] GetPermissionList() {
            return base.Channel.GetPermissionList();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.Permission GetPermission(string permissionName) {
            return base.Channel.GetPermission(permissionName);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.Permission GetPermissionById(int id) {
            return base.Channel.GetPermissionById(id);
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.TaskStream[] GetActiveStreams() {
            return base.Channel.GetActiveStreams();
        }
        
        public string GetTaskStatusDetail(int taskId) {
            return base.Channel.GetTaskStatusDetail(taskId);
        }
        
        public string GetVersion() {
            return base.Channel.GetVersion();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.LicenseList GetLicenseList() {
            return base.Channel.GetLicenseList();
        }
        
        public string GetLicenseXml() {
            return base.Channel.GetLicenseXml();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.UserDefinedMetaData[] GetUserDefinedMetaData() {
            return base.Channel.GetUserDefinedMetaData();
        }
        
        public Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.IpCapture[] GetActiveIpCaptureList() {
            return base.Channel.GetActiveIpCaptureList();
        }
    }
}
