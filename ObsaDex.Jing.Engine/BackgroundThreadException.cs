/*
 * Wraps an error with typed data so a completion handler can recover the failed work item.
 */
namespace ObsaDex.Jing.Engine
{
	public class BackgroundThreadException<T> : System.Exception
	{
		public T ExceptionData;
		public BackgroundThreadException(string message, System.Exception innerException, T exceptionData)
			: base(message, innerException)
		{
			ExceptionData = exceptionData;
		}
	}
}
