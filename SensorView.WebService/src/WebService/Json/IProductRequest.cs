namespace SensorView.WebService.Json
{
	/// <summary>
	/// Marks a request for a product update; the request messages implement it.
	/// </summary>
	public interface IProductRequest
	{
	}
}
