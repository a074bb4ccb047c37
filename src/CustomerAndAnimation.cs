// Game class (was missing from the tree): payload of customerStartedWork, the customer and the
// timed animation it plays while its service is worked on.
public class CustomerAndAnimation
{
    public Customer customer;
    public TimedAnimation animation;
}
