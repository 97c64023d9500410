/*
 * Carries an error category and a message. The parameterless form means no error (type None, empty
 * text), and both ToString and the implicit string conversion return the message.
 */
namespace Dramevio.Common.Requests.Core
{
	public class DataError
	{
		public DataErrorType errorType;
		public string error;

		public DataError()
		{
			this.errorType = DataErrorType.None;
			this.error = string.Empty;
		}

		public DataError(DataErrorType errorType, string error)
		{
			this.errorType = errorType;
			this.error = error;
		}

		public override string ToString()
		{
			return error;
		}

		public static implicit operator string(DataError error)
		{
			return error.error;
		}
	}
}
