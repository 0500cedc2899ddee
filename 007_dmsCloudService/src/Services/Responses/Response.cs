namespace dmsCloudService.Services.Responses
{
	/// <summary>
	/// The outcome of a call to the licence or auth API: the item on success, else the error.
	/// </summary>
	public class Response<T>
	{
		public bool IsSuccessful { get; set; }
		public T Item { get; set; }
		public ErrorResponse Error { get; set; }

		public static Response<T> Success(T item) => new Response<T> { IsSuccessful = true, Item = item };

		public static Response<T> Failure(ErrorResponse error) => new Response<T> { IsSuccessful = false, Error = error };
	}
}
