/*
 * Attribute for bool fields or properties that stores text for an on button, an off button and an
 * optional label.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class DualToggleBoolButtonAttribute : Attribute
{

    private readonly string _buttonOnText;
    private readonly string _buttonOffText;
    private readonly string _labelText;

    /// <summary>
    /// labelText defaults to null when omitted, and no argument is checked, so null or empty texts
    /// are kept as given.
    /// </summary>
    public DualToggleBoolButtonAttribute(string buttonOnText, string buttonOffText, string labelText = null)
    {
        _buttonOnText = buttonOnText;
        _buttonOffText = buttonOffText;
        _labelText = labelText;
    }

    public string ButtonOnText
    {
        get { return _buttonOnText; }
    }

    public string ButtonOffText
    {
        get { return _buttonOffText; }
    }

    public string LabelText
    {
        get { return _labelText; }
    }
}
