namespace Obratia.Soa.CodeBook
{
	/// <summary>
	/// A buffer of the CodeBook SDK, returned by RequestBufferDelegate.
	/// </summary>
	public class BaseDataBuffer
	{
	}
}
