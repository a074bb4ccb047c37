/*
 * Each time this component is enabled, it sets the Character on the same GameObject to a chosen
 * expression asset's settings, and it lets other code switch expressions later.
 */
using UnityEngine;
using ELRENOR;

public class FacialExpressionOverride : ELRENORMono {
    [SerializeField]
    private FacialExpression facialExpression;

    private Character character;

    private void OnEnable() {
        character = GetComponent<Character>();
        if(!character) {
            Debug.LogWarning("FacialExpressionOverride component cannot find a Character component");
            return;
        }

        // With no asset assigned, the character's expression is left as it is.
        if(facialExpression) {
            character.SetCurrentFacialExpressionSettings(facialExpression.settings);
        }
    }

    public void ChangeExpression(FacialExpression expression) {
        character.SetCurrentFacialExpressionSettings(expression.settings);
    }
}
