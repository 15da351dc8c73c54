using System;

namespace Obtanix.Automation
{
	/// <summary>
	/// Represents a value and error message along with a timestamp of when the value was found.
	/// </summary>
	public class Value : IValue
	{
		private readonly DateTime _timeStamp;
		private readonly string _errorMessage;
		private readonly IConvertible _value;
		/// <summary>
		/// Constructs a new Value
		/// </summary>
		/// <param name="timeStamp">The timestamp of the value</param>
		/// <param name="errorMessage">The error message of the value</param>
		/// <param name="value">The value</param>
		public Value(DateTime timeStamp, string errorMessage, IConvertible value)
		{
			_timeStamp = timeStamp;
			_errorMessage = errorMessage;
			_value = value;
		}
		
		/// <summary>
		/// The timestamp of the value
		/// </summary>
		public DateTime TimeStamp
		{
			get { return _timeStamp; }
		}

		/// <summary>
		/// The error message of the value
		/// </summary>
		public string ErrorMessage
		{
			get { return _errorMessage; }
		}

		/// <summary>
		/// The value
		/// </summary>
		public IConvertible Data
		{
			get { return _value; }
		}
		/// <summary>
		/// Returns a string containing the ToString value of the Data value passed in.
		/// </summary>
		/// <returns>String representing the Data value.</returns>
		public override string ToString()
		{
			// A null value gives an empty string rather than throwing.
			if(_value == null)
			{
				return string.Empty;
			}
			return _value.ToString();
		}
	}
}
