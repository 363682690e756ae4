namespace PowerTrackMobile.Services
{
	/// <summary>
	/// A generic wrapper class for the http response. Contains a result and the data itself.
	/// </summary>
	public class ResponseObject<T>
	{
		/// <summary>
		/// Gets or sets the result.
		/// </summary>
		/// <value>The result.</value>
		public string Result {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="PowerTrackMobile.Services.ResponseObject`1"/> is ok.
		/// </summary>
		/// <value><c>true</c> if ok; otherwise, <c>false</c>.</value>
		public bool OK {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the code.
		/// </summary>
		/// <value>The code.</value>
		public int Code {
			// Server status code; LoginAsync treats 2000 as success. It stays 0 when the request
			// failed before a body was read.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		/// <value>The data.</value>
		public T Data {
			// Null or default when the payload could not be built, even if OK is true.
			get;
			set;
		}
	}
}
