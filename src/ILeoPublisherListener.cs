/// <summary>
/// What answers the Leo SDK. Its Java side sends each answer by name to the publisher object
/// (LeoPublisher's Leo...Response methods), so nothing calls them through this interface.
/// </summary>
public interface ILeoPublisherListener
{
}
