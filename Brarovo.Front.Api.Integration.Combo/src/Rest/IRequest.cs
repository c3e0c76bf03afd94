namespace Brarovo.Front.Api.Integration.Combo.Rest
{
    /// <summary>
    /// A request body that travels inside the BaseRequest envelope.
    /// </summary>
    public interface IRequest
    {
    }
}
