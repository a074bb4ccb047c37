/*
 * Inspector attribute that stores the field name passed to its constructor in
 * arrayNameInGameParameters.
 */
using UnityEngine;

public class AnimationTriggerAttribute : PropertyAttribute
{
    public string arrayNameInGameParameters;
    
    public AnimationTriggerAttribute(string conditionalSourceField)
    {
        arrayNameInGameParameters = conditionalSourceField;
    }
}
