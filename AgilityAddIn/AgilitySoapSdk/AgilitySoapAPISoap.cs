namespace Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://anystream.com/agility/api")]
    public enum TimecodeSource {
        
        /// <remarks/>
        @fixed,
        
        /// <remarks/>
        embedded,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://anystream.com/agility/api")]
    public enum VChipType {
        
        /// <remarks/>
        UNKNOWN,
        
        /// <remarks/>
        MPA,
        
        /// <remarks/>
        USTVPG,
        
        /// <remarks/>
        CFLR,
        
        /// <remarks/>
        CELR,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.FlagsAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://anystream.com/agility/api")]
    public enum PackageOptions {
        
        /// <remarks/>
        Package = 1,
        
        /// <remarks/>
        Proxy = 2,
        
        /// <remarks/>
        Tar = 4,
        
        /// <remarks/>
        Pitch = 8,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://anystream.com/agility/api")]
    public enum NielsenType {
        
        /// <remarks/>
        content,
        
        /// <remarks/>
        flag,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://anystream.com/agility/api")]
    public enum DistributionOption {
        
        /// <remarks/>
        Package,
        
        /// <remarks/>
        Tar,
        
        /// <remarks/>
        Proxy,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://anystream.com/agility/api")]
    public enum VodDisposition {
        
        /// <remarks/>
        MpgTransportManzanita,
        
        /// <remarks/>
        MpgTransportNonManzanita,
        
        /// <remarks/>
        MpgCableLabsCompliant,
        
        /// <remarks/>
        Other,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://anystream.com/agility/api")]
    public enum WatermarkMode {
        
        /// <remarks/>
        composite,
        
        /// <remarks/>
        luminance,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://anystream.com/agility/api")]
    public enum WatermarkAnimate {
        
        /// <remarks/>
        simple,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://anystream.com/agility/api")]
    public enum WatermarkXOrigin {
        
        /// <remarks/>
        right,
        
        /// <remarks/>
        left,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://anystream.com/agility/api")]
    public enum WatermarkYOrigin {
        
        /// <remarks/>
        top,
        
        /// <remarks/>
        bottom,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://anystream.com/agility/api", ConfigurationName="AgilitySoapSdk.AgilitySoapAPISoap")]
    public interface AgilitySoapAPISoap {
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetJobDetail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        JobDetail GetJobDetail(int jobId);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetJobDetailWithAccounting", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        JobDetail GetJobDetailWithAccounting(int jobId);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetJobXml", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        string GetJobXml(int jobId);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetJobSummary", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        JobSummary GetJobSummary(int jobId);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetJobList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        JobList GetJobList();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetJobListSince", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        JobList GetJobListSince(double timestamp);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetJobNotificationList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        JobNotificationList GetJobNotificationList(int jobId);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/StopJob", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void StopJob(int jobId);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/DeleteJob", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void DeleteJob(int jobId);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/RescheduleJob", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void RescheduleJob(int jobId);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/RetryJob", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void RetryJob(int jobId);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/SetJobPriority", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void SetJobPriority(int jobId, int priority);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetTimedJobList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        TimedJob[] GetTimedJobList();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetTimedJob", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        TimedJob GetTimedJob(int jobId);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/DeleteTimedJob", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void DeleteTimedJob(int jobId);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/PauseTimedJob", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void PauseTimedJob(int jobId);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/ResumeTimedJob", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void ResumeTimedJob(int jobId);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/StartLiveCapture", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void StartLiveCapture(string host, int port);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/StopLiveCapture", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void StopLiveCapture(string host, int port);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/Submit", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        JobSubmitStatus[] Submit(string xml, string parmXML);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/SubmitBasicJob", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        JobSubmitStatus[] SubmitBasicJob(BasicJob basicJob);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/VodSubmit", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        JobSubmitStatus VodSubmit(VodPackageSpec adi, InputFileSpec[] inputFiles);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/PackageSubmit", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        PackageSubmitResponse PackageSubmit(PackageSubmitRequest request);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/Translate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        string Translate(string xml, string parmXML, bool loop);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        string GetProfile(string type, string name);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetProfileTypeList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        ProfileType[] GetProfileTypeList();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetProfileSummaryListByType", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        ProfileSummary[] GetProfileSummaryListByType(string type);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetProfileSummaryList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        ProfileSummary[] GetProfileSummaryList();

        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetProfileSpaceList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        ProfileSpace[] GetProfileSpaceList();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetProfileSummaryListBySpace", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        ProfileSummary[] GetProfileSummaryListBySpace(string type, string profileSpace);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetProfileBySpace", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        string GetProfileBySpace(string type, string name, string profileSpace);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/LoadConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void LoadConfiguration();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        Setting[] GetSettings();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetSettingsByName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        Setting[] GetSettingsByName(string[] names);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetSettingByName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        string GetSettingByName(string name);

        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetNodeInfoList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        NodeInfo[] GetNodeInfoList();

        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetNodeInfoByID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        NodeInfo GetNodeInfoByID(int id);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetNodeDetailByID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        NodeInfo GetNodeDetailByID(int id);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetNodeLoad", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        int GetNodeLoad(int id);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/AnalyzeMedia", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        int AnalyzeMedia(string fileName);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetMediaAttributes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        string GetMediaAttributes(int jobId);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetUserList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        AppUser[] GetUserList();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        AppUser GetUser(string userName);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetUserById", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        AppUser GetUserById(int id);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetUserByLogin", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        AppUser GetUserByLogin(string userName, string password);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/CreateUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        int CreateUser(AppUser user);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/UpdateUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void UpdateUser(AppUser user);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/UpdateUserPassword", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void UpdateUserPassword(string userName, string password);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/DeleteUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void DeleteUser(string userName);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetRoleList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        Role[] GetRoleList();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetRole", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        Role GetRole(string roleName);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetRoleUsers", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        AppUser[] GetRoleUsers(string roleName);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetRoleById", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        Role GetRoleById(int id);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/CreateRole", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        int CreateRole(Role role);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/UpdateRole", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void UpdateRole(Role role);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/DeleteRole", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        void DeleteRole(string name);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetPermissionList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        Permission[] GetPermissionList();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetPermission", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        Permission GetPermission(string permissionName);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetPermissionById", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        Permission GetPermissionById(int id);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetActiveStreams", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        TaskStream[] GetActiveStreams();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetTaskStatusDetail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        string GetTaskStatusDetail(int taskId);
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetVersion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        string GetVersion();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetLicenseList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        LicenseList GetLicenseList();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetLicenseXml", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        string GetLicenseXml();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetUserDefinedMetaData", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        UserDefinedMetaData[] GetUserDefinedMetaData();
        
        // CODEGEN: Parameter 'ReturnValue' requires additional schema information that cannot be captured using the parameter mode. The specific attribute is 'System.Xml.Serialization.XmlElementAttribute'.
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://anystream.com/agility/api/GetActiveIpCaptureList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownType(typeof(PackageSpec))]
        IpCapture[] GetActiveIpCaptureList();

    }

}
