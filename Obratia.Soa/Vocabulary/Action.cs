using System;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Base of the workflow actions (Forward, Decide, Compute, ...).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public abstract class Action : Component
    {
    }
}
