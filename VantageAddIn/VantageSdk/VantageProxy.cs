namespace Obratia.Soa.Application.Pipeline.VantageSdk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="WorkflowJobQualifierType", Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    public enum WorkflowJobQualifierType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        All = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Active = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failed = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Paused = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Complete = 4,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07", ConfigurationName="VantageSdk.IJobSession")]
    public interface IJobSession
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSession", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.SessionDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionSessionDoesNotExistExce" +
            "ptionFault", Name="SessionDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionUnlicensedSdkExceptionF" +
            "ault", Name="UnlicensedSdkException")]
        SessionType GetSession(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionStatus", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.SessionDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionStatusSessionDoe" +
            "sNotExistExceptionFault", Name="SessionDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionStatusUnlicensedSdkExce" +
            "ptionFault", Name="UnlicensedSdkException")]
        Obratia.Soa.Vocabulary.History GetSessionStatus(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionDetail", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionDetailResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.SessionDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionDetailSessionDoesNot" +
            "ExistExceptionFault", Name="SessionDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionDetailUnlicensedSdkE" +
            "xceptionFault", Name="UnlicensedSdkException")]
        Obratia.Soa.Vocabulary.Operation GetSessionDetail(System.Guid identifier);

        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionProgress", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionProgressResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.SessionDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionProgressSessionDoesN" +
            "otExistExceptionFault", Name="SessionDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionProgressUnlicensedSdkEx" +
            "ceptionFault", Name="UnlicensedSdkException")]
        int GetSessionProgress(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionState", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionStateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.SessionDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionStateSessionDoesNo" +
            "tExistExceptionFault", Name="SessionDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/GetSessionStateUnlicensedSdkExc" +
            "eptionFault", Name="UnlicensedSdkException")]
        Obratia.Soa.ExecutionState GetSessionState(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/PauseSession", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IJobSession/PauseSessionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.PauseResumeNotSupportedException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/PauseSessionPauseResumeNotS" +
            "upportedExceptionFault", Name="PauseResumeNotSupportedException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/PauseSessionUnlicensedSdkExce" +
            "ptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.SessionDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/PauseSessionSessionDoesNo" +
            "tExistExceptionFault", Name="SessionDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.PauseResumeInvalidStateException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/PauseSessionPauseRes" +
            "umeInvalidStateExceptionFault", Name="PauseResumeInvalidStateException")]
        void PauseSession(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/ResumeSession", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IJobSession/ResumeSessionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.PauseResumeNotSupportedException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/ResumeSessionPauseResume" +
            "NotSupportedExceptionFault", Name="PauseResumeNotSupportedException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/ResumeSessionUnlicensedSdkExc" +
            "eptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.SessionDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/ResumeSessionSessionDoesNo" +
            "tExistExceptionFault", Name="SessionDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.PauseResumeInvalidStateException), Action="http://Obratia.Vantage.Sdk/2010/07/IJobSession/ResumeSessionPauseResu" +
            "meInvalidStateExceptionFault", Name="PauseResumeInvalidStateException")]
        void ResumeSession(System.Guid identifier);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07", ConfigurationName="VantageSdk.IWorkflow")]
    public interface IWorkflow
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowItemRequirements", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowItemRequirem" +
            "entsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowItemRequirementsUnlicen" +
            "sedSdkExceptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowItemRequirement" +
            "sWorkflowDoesNotExistExceptionFault", Name="WorkflowDoesNotExistException")]
        Obratia.Soa.Vocabulary.Item[] GetWorkflowItemRequirements(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowVariableRequirements", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowVariableReq" +
            "uirementsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowVariableRequir" +
            "ementsWorkflowDoesNotExistExceptionFault", Name="WorkflowDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowVariableRequir" +
            "ementsUnlicensedSdkExceptionFault", Name="UnlicensedSdkException")]
        Obratia.Soa.Vocabulary.Context GetWorkflowVariableRequirements(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetJobsForWorkflow", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetJobsForWorkflowResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetJobsForWorkflowUnlicensedSdkExc" +
            "eptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetJobsForWorkflowWorkfl" +
            "owDoesNotExistExceptionFault", Name="WorkflowDoesNotExistException")]
        Obratia.Soa.Application.Pipeline.VantageSdk.JobType[] GetJobsForWorkflow(System.Guid identifier, Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowJobQualifierType filter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowState", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowStateResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowStateUnlicensedSdkExc" +
            "eptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/GetWorkflowStateWorkfl" +
            "owDoesNotExistExceptionFault", Name="WorkflowDoesNotExistException")]
        Obratia.Soa.ProcedureState GetWorkflowState(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/Activate", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/ActivateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowInvalidStateException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/ActivateWorkflowInvalidStat" +
            "eExceptionFault", Name="WorkflowInvalidStateException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/ActivateWorkflowDoesNotE" +
            "xistExceptionFault", Name="WorkflowDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/ActivateUnlicensedSdkExcepti" +
            "onFault", Name="UnlicensedSdkException")]
        void Activate(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/Deactivate", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/DeactivateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/DeactivateWorkflowDoesNotE" +
            "xistExceptionFault", Name="WorkflowDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflow/DeactivateUnlicensedSdkExcep" +
            "tionFault", Name="UnlicensedSdkException")]
        void Deactivate(System.Guid identifier);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07", ConfigurationName="VantageSdk.IWorkflowJob")]
    public interface IWorkflowJob
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetJob", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetJobResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetJobUnlicensedSdkExceptionF" +
            "ault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.JobDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetJobJobDoesNotExist" +
            "ExceptionFault", Name="JobDoesNotExistException")]
        Obratia.Soa.Application.Pipeline.VantageSdk.JobType GetJob(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/StopJob", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/StopJobResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.JobDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/StopJobJobDoesNotExistExce" +
            "ptionFault", Name="JobDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/StopJobUnlicensedSdkExcept" +
            "ionFault", Name="UnlicensedSdkException")]
        void StopJob(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/RestartJob", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/RestartJobResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.JobDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/RestartJobJobDoesNotExis" +
            "tExceptionFault", Name="JobDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/RestartJobUnlicensedSdkEx" +
            "ceptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.InvalidJobStateException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/RestartJobInvalidJobS" +
            "tateExceptionFault", Name="InvalidJobStateException")]
        void RestartJob(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/RemoveJob", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/RemoveJobResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.InvalidJobStateException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/RemoveJobInvalidJobSta" +
            "teExceptionFault", Name="InvalidJobStateException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/RemoveJobUnlicensedSdkExce" +
            "ptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.JobDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/RemoveJobJobDoesNotExist" +
            "ExceptionFault", Name="JobDoesNotExistException")]
        void RemoveJob(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetJobState", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetJobStateResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetJobStateUnlicensedSdkExc" +
            "eptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.JobDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetJobStateJobDoesNotExi" +
            "stExceptionFault", Name="JobDoesNotExistException")]
        Obratia.Soa.TransactionState GetJobState(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetSessionsForJob", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetSessionsForJobRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.JobDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetSessionsForJobJobDoesN" +
            "otExistExceptionFault", Name="JobDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetSessionsForJobUnlicens" +
            "edSdkExceptionFault", Name="UnlicensedSdkException")]
        Obratia.Soa.Application.Pipeline.VantageSdk.SessionType[] GetSessionsForJob(System.Guid identifier);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetPercentageJobCompleted", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetPercentage" +
            "JobCompletedResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetPercentageJobComplete" +
            "dUnlicensedSdkExceptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.JobDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowJob/GetPercentageJobComplete" +
            "dJobDoesNotExistExceptionFault", Name="JobDoesNotExistException")]
        int GetPercentageJobCompleted(System.Guid identifier);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07", ConfigurationName="VantageSdk.IWorkflowSubmit")]
    public interface IWorkflowSubmit
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitFile", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitFileUnlicensedSdkEx" +
            "ceptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowInvalidStateException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitFileWorkflowI" +
            "nvalidStateExceptionFault", Name="WorkflowInvalidStateException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitFileWorkflow" +
            "DoesNotExistExceptionFault", Name="WorkflowDoesNotExistException")]
        System.Guid SubmitFile(System.Guid workflowIdentifier, string sourceFilename, Obratia.Soa.Vocabulary.Context context, string jobName);

        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitFileAndItems", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitFileAndItemsR" +
            "esponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitFileAndItemsUnli" +
            "censedSdkExceptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowInvalidStateException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitFileAndItem" +
            "sWorkflowInvalidStateExceptionFault", Name="WorkflowInvalidStateException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitFileAndItem" +
            "sWorkflowDoesNotExistExceptionFault", Name="WorkflowDoesNotExistException")]
        System.Guid SubmitFileAndItems(System.Guid workflowIdentifier, string sourceFilename, Obratia.Soa.Vocabulary.Context context, Obratia.Soa.Vocabulary.Item[] requiredItems, string jobName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitBinder", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitBinderResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitBinderUnlicensed" +
            "SdkExceptionFault", Name="UnlicensedSdkException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitBinderWork" +
            "flowDoesNotExistExceptionFault", Name="WorkflowDoesNotExistException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowInvalidStateException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitBinderWork" +
            "flowInvalidStateExceptionFault", Name="WorkflowInvalidStateException")]
        [System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/IWorkflowSubmit/SubmitBinderCatalogAc" +
            "cessExceptionFault", Name="CatalogAccessException")]
        System.Guid SubmitBinder(System.Guid workflowIdentifier, System.Guid sourceBinderIdentifier, Obratia.Soa.Vocabulary.Context context, string jobName);
    }
}
