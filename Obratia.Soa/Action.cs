/*
 * Two enums; ContentDisposition numbers Failure -1, Default 0, Success 1.
 */
namespace Obratia.Soa
{
    public enum ActionBehavior
	{
        Unknown = 0,
		Modify,
		Consume,
		Produce,
		Convert
	}

    public enum ContentDisposition
    {
        Failure = -1,
        Default,
        Success
    }
}
