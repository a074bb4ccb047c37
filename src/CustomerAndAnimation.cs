/// <summary>
/// Payload of customerStartedWork: the customer and the timed animation it plays while its service
/// is worked on.
/// </summary>
public class CustomerAndAnimation
{
    public Customer customer;
    public TimedAnimation animation;
}
