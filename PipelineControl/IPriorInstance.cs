namespace Obratia.Soa.Application.Pipeline
{
    using System.ServiceModel;

    /// <summary>
    /// WCF service interface for named pipe calls between client and running application.
    /// </summary>
    [ServiceContract]
    public interface IPriorInstance
    {
        /// <summary>
        /// Signal the server with a list of parameters.
        /// </summary>
        /// <param name="parameters">list of items to send to server</param>
        [OperationContract]
        void Signal(string[] parameters);

        /// <summary>
        /// PriorInstance client execution method.
        /// - Check for multiple instances of these services -> if true
        ///   - Send message to single instance
        ///   - Exit application
        /// </summary>
        /// <returns>prior instance exit code</returns>
        int Run();

    }
}
