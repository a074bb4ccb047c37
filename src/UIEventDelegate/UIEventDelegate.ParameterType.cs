/*
 * Two-member enum distinguishing a Value parameter from a Reference parameter.
 */
namespace UIEventDelegate
{
    public enum ParameterType
    {
        Value,
        Reference
    }
}
